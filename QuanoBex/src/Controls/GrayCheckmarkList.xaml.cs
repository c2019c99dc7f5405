/*
 * Shows a vertical list of gray text rows, each with a bullet image to its left. Assigning Items,
 * LineBreakMode or MaxItems discards every row and rebuilds the list from Items. At most MaxItems
 * rows are shown.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuanoBex.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GrayCheckmarkList : StackLayout
    {
        /// <summary>
        /// All three properties share OnItemsChanged, so any change rebuilds the whole list. Only
        /// assigning a different list triggers this; adding to the list already assigned does not.
        /// </summary>
        public static readonly BindableProperty ItemsProperty = BindableProperty.Create(nameof(Items), typeof(List<string>), typeof(GrayCheckmarkList), propertyChanged: OnItemsChanged);
        public static readonly BindableProperty LineBreakModeProperty = BindableProperty.Create(nameof(LineBreakMode), typeof(LineBreakMode), typeof(GrayCheckmarkList), LineBreakMode.WordWrap, propertyChanged: OnItemsChanged);
        /// <summary>
        /// The default of int.MaxValue means no cap. A value of zero or less shows no rows.
        /// </summary>
        public static readonly BindableProperty MaxItemsProperty = BindableProperty.Create(nameof(MaxItems), typeof(int), typeof(GrayCheckmarkList), int.MaxValue, propertyChanged: OnItemsChanged);

        public GrayCheckmarkList()
        {
            InitializeComponent();
        }

        public List<string> Items
        {
            get => (List<string>)GetValue(ItemsProperty);
            set => SetValue(ItemsProperty, value);
        }

        public LineBreakMode LineBreakMode
        {
            get => (LineBreakMode)GetValue(LineBreakModeProperty);
            set => SetValue(LineBreakModeProperty, value);
        }

        public int MaxItems
        {
            get => (int)GetValue(MaxItemsProperty);
            set => SetValue(MaxItemsProperty, value);
        }

        private static void OnItemsChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            var itemsView = (GrayCheckmarkList)bindable;
            itemsView.UpdateView();
        }

        private void UpdateView()
        {
            // Clearing first keeps a rebuild from adding rows beside the old ones.
            Children.Clear();

            // When Items is null, Items?.Count is null, the comparison is false and no rows are
            // made. With five items and MaxItems 3, rows are made for i = 0, 1 and 2.
            for (var i = 0; i < Items?.Count && i < MaxItems; i++)
            {
                // Each row is a fixed 15-unit column for the bullet and a column for the text that
                // fills the remaining width.
                var newGrid = new Grid
                {
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = new GridLength(15) },
                        new ColumnDefinition { Width = GridLength.Star },
                    },
                    RowDefinitions =
                    {
                        new RowDefinition { Height = GridLength.Auto }
                    },
                    VerticalOptions = LayoutOptions.Start
                };

                // The 5-unit top margin moves the bullet down from the top of the row.
                newGrid.Children.Add(new Image
                {
                    Source = "list_bullet_icon",
                    VerticalOptions = LayoutOptions.StartAndExpand,
                    Margin = new Thickness(0, 5, 0, 0)
                }, 0, 0);

                newGrid.Children.Add(new Label
                {
                    Text = Items[i],
                    TextColor = Color.FromRgb(96, 96, 96),
                    VerticalOptions = LayoutOptions.Center,
                    LineBreakMode = LineBreakMode
                }, 1, 0);

                Children.Add(newGrid);
            }
        }
    }
}
