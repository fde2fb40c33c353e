using CrossGraphics;

namespace Circuit
{
    /// <summary>
    /// A named set of colours for the canvas and the toolbar.
    /// </summary>
    public class Theme
    {
        public string Name;
        public Color Background;
        public Color ElementEditSelection;
        public Color ToolbarSelectedButtonTint;

        /// <summary>
        /// The theme the app draws its own controls with.
        /// </summary>
        public static Theme Current { get; set; } = Themes.Light;
    }

    public static class Themes
    {
        public static readonly Theme Light = new Theme
        {
            Name = "Light",
            Background = new Color(1.0f, 1.0f, 1.0f),
            ElementEditSelection = new Color(0.0f, 0.5f, 1.0f, 0.25f),
            ToolbarSelectedButtonTint = new Color(0.0f, 0.48f, 1.0f),
        };

        public static readonly Theme Dark = new Theme
        {
            Name = "Dark",
            Background = new Color(0.0f, 0.0f, 0.0f),
            ElementEditSelection = new Color(1.0f, 0.8f, 0.0f, 0.25f),
            ToolbarSelectedButtonTint = new Color(1.0f, 0.8f, 0.0f),
        };

        public static readonly Theme[] All = { Light, Dark };
    }
}
