// Stand-in for Xamarin.Plugin.Calendar (not served): a month view, one button per day; a tapped day raises onClickDay.
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Xamarin.Plugin.Calendar.Controls
{
    /// <summary>
    /// Only colour, swipe and culture settings are here, unlike the plugin's Calendar, which also
    /// has bindable properties such as SelectedDate and Events. Code that binds those finds no such
    /// property in this stub.
    /// </summary>
    public class Calendar : ContentView
    {
        public static readonly BindableProperty TodayOutlineColorProperty = Create(nameof(TodayOutlineColor), typeof(Color), Color.Default);
        public static readonly BindableProperty SelectedDayBackgroundColorProperty = Create(nameof(SelectedDayBackgroundColor), typeof(Color), Color.Default);
        public static readonly BindableProperty YearLabelColorProperty = Create(nameof(YearLabelColor), typeof(Color), Color.Default);
        public static readonly BindableProperty ArrowsColorProperty = Create(nameof(ArrowsColor), typeof(Color), Color.Default);
        public static readonly BindableProperty SwipeToChangeMonthEnabledProperty = Create(nameof(SwipeToChangeMonthEnabled), typeof(bool), true);

        CultureInfo culture = CultureInfo.CurrentCulture;
        DateTime month = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
        DateTime? selected;

        public Calendar()
        {
            Build();
        }

        /// <summary>Raised with the date of the day button tapped.</summary>
        public event EventHandler<DateTime> onClickDay;

        public Color TodayOutlineColor
        {
            get { return (Color)GetValue(TodayOutlineColorProperty); }
            set { SetValue(TodayOutlineColorProperty, value); }
        }

        public Color SelectedDayBackgroundColor
        {
            get { return (Color)GetValue(SelectedDayBackgroundColorProperty); }
            set { SetValue(SelectedDayBackgroundColorProperty, value); }
        }

        public Color YearLabelColor
        {
            get { return (Color)GetValue(YearLabelColorProperty); }
            set { SetValue(YearLabelColorProperty, value); }
        }

        public Color ArrowsColor
        {
            get { return (Color)GetValue(ArrowsColorProperty); }
            set { SetValue(ArrowsColorProperty, value); }
        }

        /// <summary>No touch screen here to swipe on: kept only.</summary>
        public bool SwipeToChangeMonthEnabled
        {
            get { return (bool)GetValue(SwipeToChangeMonthEnabledProperty); }
            set { SetValue(SwipeToChangeMonthEnabledProperty, value); }
        }

        /// <summary>Month and day names and the first day of the week.</summary>
        public CultureInfo Culture
        {
            get { return culture; }
            set { culture = value; Build(); }
        }

        static BindableProperty Create(string name, Type type, object defaultValue)
        {
            return BindableProperty.Create(name, type, typeof(Calendar), defaultValue,
                propertyChanged: (bindable, oldValue, newValue) => ((Calendar)bindable).Build());
        }

        /// <summary>
        /// Row 0: arrows and the month's name; row 1: day names; then the days of the month, one
        /// button each, in weeks beginning on the culture's first day.
        /// </summary>
        void Build()
        {
            var grid = new Grid { RowSpacing = 2, ColumnSpacing = 2 };
            for (int column = 0; column < 7; column++)
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var previous = new Button { Text = "<", TextColor = ArrowsColor };
            previous.Clicked += (sender, e) => { month = month.AddMonths(-1); Build(); };
            var next = new Button { Text = ">", TextColor = ArrowsColor };
            next.Clicked += (sender, e) => { month = month.AddMonths(1); Build(); };
            var title = new Label
            {
                Text = month.ToString("MMMM yyyy", culture),
                TextColor = YearLabelColor,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
            grid.Children.Add(previous, 0, 0);
            grid.Children.Add(title, 1, 6, 0, 1);
            grid.Children.Add(next, 6, 0);

            var format = culture.DateTimeFormat;
            int firstDay = (int)format.FirstDayOfWeek;
            for (int column = 0; column < 7; column++)
            {
                var name = new Label
                {
                    Text = format.AbbreviatedDayNames[(firstDay + column) % 7],
                    HorizontalTextAlignment = TextAlignment.Center
                };
                grid.Children.Add(name, column, 1);
            }

            int offset = ((int)month.DayOfWeek - firstDay + 7) % 7;
            int days = DateTime.DaysInMonth(month.Year, month.Month);
            for (int day = 1; day <= days; day++)
            {
                var date = new DateTime(month.Year, month.Month, day);
                var button = new Button { Text = day.ToString(culture) };
                if (date == DateTime.Today)
                {
                    button.BorderColor = TodayOutlineColor;
                    button.BorderWidth = 1;
                }
                if (date == selected)
                    button.BackgroundColor = SelectedDayBackgroundColor;
                button.Clicked += (sender, e) =>
                {
                    selected = date;
                    Build();
                    onClickDay?.Invoke(this, date);
                };
                int cell = offset + day - 1;
                grid.Children.Add(button, cell % 7, 2 + cell / 7);
            }

            Content = grid;
        }
    }
}
