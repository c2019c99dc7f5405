/*
 * Names the two styles a gradient button can take.
 */
namespace QuanoBex.Controls
{
    public enum ZenvariaGradientButtonType
    {
        Primary,
        Secondary
    }
}
