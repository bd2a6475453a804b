using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]

namespace sld3DExpExchangeAddin.DropDownButton
{
    /// <summary>
    /// A split button: a click on its main part runs its Command, a click on its arrow part
    /// (PART_Arrow in Themes\Generic.xaml) opens DropDown below the button. It shows Text beside
    /// the arrow.
    /// </summary>
    public class DropDownButton : ButtonBase
    {
        public static readonly DependencyProperty DropDownProperty =
            DependencyProperty.Register("DropDown", typeof(ContextMenu), typeof(DropDownButton));

        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(DropDownButton));

        static DropDownButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DropDownButton), new FrameworkPropertyMetadata(typeof(DropDownButton)));
        }

        public ContextMenu DropDown
        {
            get { return (ContextMenu)GetValue(DropDownProperty); }
            set { SetValue(DropDownProperty, value); }
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        protected override void OnClick()
        {
            var arrow = GetTemplateChild("PART_Arrow") as UIElement;
            if (arrow != null && arrow.IsMouseOver && DropDown != null)
            {
                DropDown.PlacementTarget = this;
                DropDown.Placement = PlacementMode.Bottom;
                DropDown.IsOpen = true;
                return;
            }
            base.OnClick();
        }
    }
}
