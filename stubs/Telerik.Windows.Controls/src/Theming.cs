// Stand-in for Telerik UI for WPF theming (FluentPalette, ThemeEffectsHelper), written from this project's callers:
// the palette holds the colours and opacities the add-in sets; presets reset it to Fluent's light or dark values.
using System.Windows.Media;

namespace Telerik.Windows.Controls
{
    public class FluentPalette
    {
        public enum ColorVariation
        {
            Light,
            Dark
        }

        public static FluentPalette Palette { get; } = new FluentPalette();

        /// <summary>Resets every colour of the shared palette to the preset of the given variation.</summary>
        public static void LoadPreset(ColorVariation variation)
        {
            var p = Palette;
            bool dark = variation == ColorVariation.Dark;
            Color fore = dark ? Colors.White : Colors.Black;
            Color back = dark ? Color.FromRgb(0x1F, 0x1F, 0x1F) : Colors.White;
            p.AccentColor = Color.FromRgb(0x00, 0x78, 0xD7);
            p.AccentFocusedColor = Color.FromRgb(0x00, 0x78, 0xD7);
            p.AccentMouseOverColor = Color.FromRgb(0x19, 0x8C, 0xDE);
            p.AccentPressedColor = Color.FromRgb(0x00, 0x5A, 0x9E);
            p.AlternativeColor = back;
            p.BasicColor = Color.FromArgb(0x33, fore.R, fore.G, fore.B);
            p.BasicSolidColor = dark ? Color.FromRgb(0x4C, 0x4C, 0x4C) : Color.FromRgb(0xCD, 0xCD, 0xCD);
            p.ComplementaryColor = dark ? Color.FromRgb(0x33, 0x33, 0x33) : Color.FromRgb(0xCC, 0xCC, 0xCC);
            p.IconColor = Color.FromArgb(0xCC, fore.R, fore.G, fore.B);
            p.MainColor = Color.FromArgb(0x19, fore.R, fore.G, fore.B);
            p.MarkerColor = fore;
            p.MarkerInvertedColor = back;
            p.MarkerMouseOverColor = fore;
            p.MouseOverColor = Color.FromArgb(0x33, fore.R, fore.G, fore.B);
            p.PressedColor = Color.FromArgb(0x4C, fore.R, fore.G, fore.B);
            p.PrimaryBackgroundColor = back;
            p.PrimaryColor = Color.FromArgb(0x66, back.R, back.G, back.B);
            p.PrimaryMouseOverColor = back;
            p.ReadOnlyBackgroundColor = Color.FromArgb(0x00, back.R, back.G, back.B);
            p.ReadOnlyBorderColor = p.BasicSolidColor;
            p.ValidationColor = Color.FromRgb(0xE8, 0x11, 0x23);
            p.DisabledOpacity = 0.3;
            p.InputOpacity = 0.6;
            p.ReadOnlyOpacity = 0.5;
        }

        public Color AccentColor { get; set; }
        public Color AccentFocusedColor { get; set; }
        public Color AccentMouseOverColor { get; set; }
        public Color AccentPressedColor { get; set; }
        public Color AlternativeColor { get; set; }
        public Color BasicColor { get; set; }
        public Color BasicSolidColor { get; set; }
        public Color ComplementaryColor { get; set; }
        public Color IconColor { get; set; }
        public Color MainColor { get; set; }
        public Color MarkerColor { get; set; }
        public Color MarkerInvertedColor { get; set; }
        public Color MarkerMouseOverColor { get; set; }
        public Color MouseOverColor { get; set; }
        public Color PressedColor { get; set; }
        public Color PrimaryBackgroundColor { get; set; }
        public Color PrimaryColor { get; set; }
        public Color PrimaryMouseOverColor { get; set; }
        public Color ReadOnlyBackgroundColor { get; set; }
        public Color ReadOnlyBorderColor { get; set; }
        public Color ValidationColor { get; set; }
        public double DisabledOpacity { get; set; }
        public double InputOpacity { get; set; }
        public double ReadOnlyOpacity { get; set; }
    }
}

namespace Telerik.Windows.Controls.MaterialControls
{
    public static class ThemeEffectsHelper
    {
        /// <summary>Whether windows built from now on get the acrylic (blurred) background.</summary>
        public static bool IsAcrylicEnabled { get; set; } = true;
    }
}
