/*
 * Adds a tap-to-toggle eye icon to an Android password field. On attach, the effect puts the icon
 * at the end of the field and installs a touch listener. The listener waits for a finger lifted
 * over that icon, then switches the field between masked and plain text and swaps the icon to
 * match.
 */
using Android.Text.Method;
using Android.Views;
using Java.Lang;
using System;
using Xamarin.Forms.Platform.Android;
using AEntry = Android.Widget.EditText;

[assembly: Xamarin.Forms.ExportEffect(typeof(QuanoBex.Droid.Effects.ShowHidePasswordEntryEffect), "ShowHidePasswordEntryEffect")]

namespace QuanoBex.Droid.Effects
{
    public class ShowHidePasswordEntryEffect : PlatformEffect
    {
        protected override void OnAttached()
        {
            ConfigureControl();
        }

        protected override void OnDetached()
        {

        }

        private void ConfigureControl()
        {
            // Control must be an EditText, or this cast throws when the effect attaches.
            var editText = (AEntry)Control;

            editText.SetCompoundDrawablesRelativeWithIntrinsicBounds(0, 0, Resource.Drawable.hide_password_icon_visible, 0);
            editText.SetOnTouchListener(new OnDrawableTouchListener());
        }

    }


    public class OnDrawableTouchListener : Java.Lang.Object, Android.Views.View.IOnTouchListener
    {
        public bool OnTouch(View view, MotionEvent motionEvent)
        {
            if (view is AEntry editText)
            {
                if (motionEvent.Action == MotionEventActions.Up)
                {
                    // GetX and the field's width are both in the field's own coordinates, so the
                    // hit test lines up wherever the field is laid out.
                    if (motionEvent.GetX() >= (editText.Right - editText.Left - editText.GetCompoundDrawables()[2].Bounds.Width()))
                    {
                        // A null transformation means the text is showing plainly, so this tap
                        // masks it. Otherwise the mask is removed. While masked, the field shows
                        // the visible icon; once unmasked, it shows the hidden one.
                        if (editText.TransformationMethod == null)
                        {
                            editText.TransformationMethod = PasswordTransformationMethod.Instance;
                            editText.SetCompoundDrawablesRelativeWithIntrinsicBounds(0, 0, Resource.Drawable.hide_password_icon_visible, 0);
                        }
                        else
                        {
                            editText.TransformationMethod = null;
                            editText.SetCompoundDrawablesRelativeWithIntrinsicBounds(0, 0, Resource.Drawable.hide_password_icon_hidden, 0);
                        }
                        // Moves the cursor back to the end of the text after the display changes.
                        editText.SetSelection(editText.Length());
                        return true;
                    }
                }
            }
            // A touch that misses the icon, or is not a lift, is not consumed, so the field still
            // focuses and places its cursor normally.
            return false;
        }
    }
}
