/*
 * Picks the largest font size, to within 10 points, at which a button's or label's text still fits
 * the control's current height when wrapped to its current width. A binary search runs between 10
 * and 100. Each probe struct sets the control's FontSize, measures the control with unbounded
 * height and keeps the resulting height. A button is handled when one is given, and the label only
 * when the button is null. Probes leave the control at the last probed size, so the chosen size is
 * written back at the end.
 */
using Xamarin.Forms;

namespace MiroLor
{
    public class C_FontCalc
    {
        public static void set_calcFont(Button l_but, Label l_label = null)
        {
            double _widthRequest; double _heightRequest;

            if (l_but != null)
            {
                if (l_but.Text != null)
                {
                    _widthRequest = l_but.Width; _heightRequest = l_but.Height;

                    var _lowerFont = new but_FontCalc(l_but, 10, _widthRequest);

                    var _upperFont = new but_FontCalc(l_but, 100, _widthRequest);

                    // Stops once the bounds are 10 or fewer apart, and neither starting bound is
                    // itself measured. If every probe fits, the result climbs through 55, 77.5 and
                    // 88.75 to 94.375 rather than 100. If no probe fits, it stays at 10.
                    while (_upperFont.but_FontSize - _lowerFont.but_FontSize > 10)
                    {
                        var middleFontSize = (_lowerFont.but_FontSize + _upperFont.but_FontSize) / 2;
                        var middleFont = new but_FontCalc(l_but, middleFontSize, _widthRequest);

                        if (middleFont.but_TextHeight > _heightRequest)
                            _upperFont = middleFont;

                        else _lowerFont = middleFont;
                    }
                    l_but.FontSize = _lowerFont.but_FontSize;
                }
            }
            else if (l_label != null)
            {
                if (l_label.Text != null)
                {
                    _widthRequest = l_label.Width; _heightRequest = l_label.Height;
                    var _lowerFont = new label_FontCalc(l_label, 10, _widthRequest);

                    var _upperFont = new label_FontCalc(l_label, 100, _widthRequest);

                    while (_upperFont.label_FontSize - _lowerFont.label_FontSize > 10)
                    {
                        var middleFontSize = (_lowerFont.label_FontSize + _upperFont.label_FontSize) / 2;
                        var middleFont = new label_FontCalc(l_label, middleFontSize, _widthRequest);

                        if (middleFont.label_TextHeight > _heightRequest)
                            _upperFont = middleFont;

                        else _lowerFont = middleFont;
                    }
                    l_label.FontSize = _lowerFont.label_FontSize;
                }
            }
        }
        public struct label_FontCalc
        {
            public label_FontCalc(Label label, double fontSize, double containerWidth) : this()
            {
                label_FontSize = fontSize;
                label.FontSize = fontSize;
                // Measuring at the given width with infinite height lets the text wrap and reports
                // how tall it would need to be at this font size.
                var labelSize = label.Measure(containerWidth, double.PositiveInfinity);
                label_TextHeight = labelSize.Request.Height;
            }

            public double label_FontSize { get; private set; }
            public double label_TextHeight { get; private set; }
        }
        public struct but_FontCalc
        {
            public but_FontCalc(Button l_but, double fontSize, double containerWidth) : this()
            {
                but_FontSize = fontSize;
                l_but.FontSize = fontSize;
                var labelSize = l_but.Measure(containerWidth, double.PositiveInfinity);
                but_TextHeight = labelSize.Request.Height;
            }

            public double but_FontSize { get; private set; }
            public double but_TextHeight { get; private set; }
        }
    }
}
