/*
 * Holds the editor's fixed look as static readonly fields: brushes, border thicknesses, opacities,
 * a label font size and a maximum row height, which other code reads directly. Most colors are
 * built from explicit ARGB bytes and are partly transparent. The fields are assigned once, when
 * the class is first used. The keyword readonly stops a field from being reassigned but does not
 * stop changes to the brush it holds, so changing one brush would change every element that uses
 * it.
 */
namespace FenveTra {
    public static class EditorConfig {
        /// <summary>
        /// Uses the predefined Lime brush, unlike the custom partly transparent brushes below.
        /// </summary>
        public static readonly System.Windows.Media.Brush FrameHighlightBrush = System.Windows.Media.Brushes.Lime;

        /// <summary>
        /// Alpha 179 of 255 gives about 70% opacity. StateTimeButtonHighlightBrush and
        /// ControlButtonHighlightBrush use the same gray, each as its own brush instance.
        /// </summary>
        public static readonly System.Windows.Media.Brush StateHighlightBrush = new System.Windows.Media.SolidColorBrush( new System.Windows.Media.Color() {
            R = 96,
            G = 96,
            B = 96,
            A = 179
        });

        /// <summary>
        /// Solid Red for a selected frame. StateSelectionBrush uses the same red at low alpha.
        /// </summary>
        public static readonly System.Windows.Media.Brush FrameSelectionBrush = System.Windows.Media.Brushes.Red;

        /// <summary>
        /// Alpha 40 of 255 is about 16% opacity, so a selected state gets only a faint red tint.
        /// </summary>
        public static readonly System.Windows.Media.Brush StateSelectionBrush = new System.Windows.Media.SolidColorBrush( new System.Windows.Media.Color() {
            R = 255,
            G = 0,
            B = 0,
            A = 40
        });

        /// <summary>
        /// A null brush paints nothing, so idle states have no fill.
        /// </summary>
        public static readonly System.Windows.Media.Brush StateIdleBrush = null;

        /// <summary>
        /// Alpha 204 of 255 is 80% opacity. StateLimitBrush and StateTimeBoxBorderBrush repeat
        /// these exact ARGB values.
        /// </summary>
        public static readonly System.Windows.Media.Brush FrameIdleBrush = new System.Windows.Media.SolidColorBrush( new System.Windows.Media.Color() {
            R = 100,
            G = 118,
            B = 135,
            A = 204
        });

        public static readonly double StateLimitThickness = 2.0;

        /// <summary>
        /// At 1.0 the opacity adds no fading, so any see-through look of the limit line comes only
        /// from the alpha of StateLimitBrush.
        /// </summary>
        public static readonly double StateLimitOpacity = 1.0;

        public static readonly System.Windows.Media.Brush StateLimitBrush = new System.Windows.Media.SolidColorBrush( new System.Windows.Media.Color() {
            R = 100,
            G = 118,
            B = 135,
            A = 204
        });

        // label settings

        public static readonly double LabelFrameFontSize = 16.0;

        /// <summary>
        /// White text at about 70% opacity, drawn over the darker LabelFrameBackground.
        /// </summary>
        public static readonly System.Windows.Media.Brush LabelFrameForegroud = new System.Windows.Media.SolidColorBrush( new System.Windows.Media.Color() {
            R = 255,
            G = 255,
            B = 255,
            A = 179
        });

        public static readonly System.Windows.Media.Brush LabelFrameBackground = new System.Windows.Media.SolidColorBrush( new System.Windows.Media.Color() {
            R = 48,
            G = 48,
            B = 48,
            A = 179
        });

        public static readonly System.Windows.Media.Brush LabelFrameBorderBrush = new System.Windows.Media.SolidColorBrush( new System.Windows.Media.Color() {
            R = 144,
            G = 144,
            B = 144,
            A = 179
        });

        /// <summary>
        /// A uniform thickness of 2.0 on all four sides.
        /// </summary>
        public static readonly System.Windows.Thickness LabelFrameVBorderThickness = new System.Windows.Thickness( 2.0 );

        /// <summary>
        /// Thickness arguments run left, top, right, bottom, so the bottom edge is only 0.5.
        /// StateTimeFrameBorderThickness mirrors this with a 0.5 top edge.
        /// </summary>
        public static readonly System.Windows.Thickness LabelFrameHBorderThickness = new System.Windows.Thickness( 2.0, 2.0, 2.0, 0.5 );

        public static readonly System.Windows.Thickness StateTimeFrameBorderThickness = new System.Windows.Thickness( 2.0, 0.5, 2.0, 2.0 );

        // guide settiongs

        public static readonly System.Windows.Media.Brush GuideBrush = new System.Windows.Media.SolidColorBrush( new System.Windows.Media.Color() {
            R = 144,
            G = 144,
            B = 144,
            A = 179
        });

        public static readonly double GuideThickness = 1.0;

        /// <summary>
        /// At 0.25, guides are drawn much fainter than the state line, whose opacity is 1.0.
        /// </summary>
        public static readonly double GuideOpacity = 0.25;

        // state cursor

        public static readonly System.Windows.Media.Brush StateLineBrush = new System.Windows.Media.SolidColorBrush( new System.Windows.Media.Color() {
            R = 255,
            G = 255,
            B = 0,
            A = 179
        });

        /// <summary>
        /// A yellow line at about 70% opacity, 2.0 thick.
        /// </summary>
        public static readonly double StateLineThickness = 2.0;

        public static readonly double StateLineOpacity = 1.0;

        // state box (timebox)

        public static readonly System.Windows.Media.Brush StateTimeBoxBorderBrush = new System.Windows.Media.SolidColorBrush( new System.Windows.Media.Color() {
            R = 100,
            G = 118,
            B = 135,
            A = 204
        });

        /// <summary>
        /// At 1.0, this border is half as thick as the 2.0 frame borders.
        /// </summary>
        public static readonly System.Windows.Thickness StateTimeBoxBorderThickness = new System.Windows.Thickness( 1.0 );

        // state button

        public static readonly System.Windows.Media.Brush StateTimeButtonIdleBrush = null;

        /// <summary>
        /// StateTimeButtonIdleBrush is null, so a state button paints no background until it takes
        /// this highlight gray.
        /// </summary>
        public static readonly System.Windows.Media.Brush StateTimeButtonHighlightBrush = new System.Windows.Media.SolidColorBrush( new System.Windows.Media.Color() {
            R = 96,
            G = 96,
            B = 96,
            A = 179
        });

        // control button

        public static readonly System.Windows.Media.Brush ControlButtonIdleBrush = new System.Windows.Media.SolidColorBrush( new System.Windows.Media.Color() {
            R = 48,
            G = 48,
            B = 48,
            A = 179
        });

        /// <summary>
        /// The highlight is lighter than the idle 48 gray, at the same 179 alpha.
        /// </summary>
        public static readonly System.Windows.Media.Brush ControlButtonHighlightBrush = new System.Windows.Media.SolidColorBrush( new System.Windows.Media.Color() {
            R = 96,
            G = 96,
            B = 96,
            A = 179
        });

        // row layout


        public static readonly double RowMaxHeight = 200.0;

    }
}
