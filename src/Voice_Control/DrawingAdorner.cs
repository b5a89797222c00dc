/*
 * Paints a VolumeControl's level over it from the adorner layer. The control invalidates this
 * adorner whenever its Value changes. Each render draws a gradient bar clipped to the current
 * value, optionally adds a thin outline for the RMS level, and then calls the control's Reset so
 * the next measurement window starts from zero. A second routine can draw the level as up to 64
 * fixed-colour columns instead.
 */
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows;

namespace GroupTalk.UserControls
{
    public class DrawingAdorner : Adorner
    {
        /// <summary>
        /// The element passed in is the one drawn over; rendering only happens when it is a
        /// VolumeControl.
        /// </summary>
        public DrawingAdorner(UIElement adornerElement) : base(adornerElement)
        {

        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            // Get the Custom Control for this Adorner
            //
            VolumeControl volumeControl = AdornedElement as VolumeControl;
            if (volumeControl != null)
            {
                if (volumeControl.Value > 0)
                {
                    Pen pen = new Pen(new SolidColorBrush(Colors.White), 1);

                    LinearGradientBrush linearGradientBrush = new LinearGradientBrush();
                    linearGradientBrush.StartPoint = new Point(0, .5);
                    linearGradientBrush.EndPoint = new Point(1, 0.5);
                    linearGradientBrush.GradientStops.Add(new GradientStop(volumeControl.MinColor, 0));
                    linearGradientBrush.GradientStops.Add(new GradientStop(Colors.Yellow, 0.75));
                    linearGradientBrush.GradientStops.Add(new GradientStop(volumeControl.MaxColor, 1));
                    linearGradientBrush.Opacity = 0.75;

                    // Width of the filled part in pixels, proportional to Value over Maximum; for
                    // ActualWidth 200, Value 25 and Maximum 100 it is 50.
                    double value = volumeControl.ActualWidth * volumeControl.Value / volumeControl.Maximum;

                    Rect rectBoundingBox = new Rect(
                        1, 1,
                        volumeControl.ActualWidth - 2, volumeControl.ActualHeight - 2);

                    // The gradient spans the full inset box, so clipping it to the filled width
                    // shows only its left part and the colour at the edge tracks the level.
                    Geometry geometryClip = new RectangleGeometry(new Rect(1, 1, value, volumeControl.ActualHeight - 2));

                    drawingContext.PushClip(geometryClip);
                    drawingContext.DrawRectangle(linearGradientBrush, pen, rectBoundingBox);
                    drawingContext.Pop();
                }

                // Check the Custom Control to see if 
                // peaks and RMS should be displayed.
                //
                if (volumeControl.DisplayStyle == VolumeControl.DisplayStyleEnum.Both)
                {
                    // Only display an indicator for the root
                    // if a measurement has been takem.
                    //
                    if (volumeControl.RmsValue > 0)
                    {
                        // RMS marker length, scaled the same way as the bar and drawn as a
                        // 2-pixel-high outline near the top.
                        double x = volumeControl.ActualWidth * volumeControl.RmsValue / volumeControl.Maximum;

                        Rect rmsRect = new Rect(3, 2, x, 2);
                        Pen pen = new Pen(new SolidColorBrush(volumeControl.RmsColor), 1);

                        drawingContext.DrawRectangle(null, pen, rmsRect);
                    } 
                }

                // Clearing the control's accumulated peak, RMS and counters after each draw makes
                // every refresh start a fresh window.
                volumeControl.Reset();
            }
        }

        private void DrawDigital(VolumeControl volumeControl, DrawingContext drawingContext)
        {
            // Number of lit columns out of 64; Value 50 of Maximum 100 gives 32.
            int iWidth = (int)(64 * volumeControl.Value / volumeControl.Maximum);
            double columnWidth = volumeControl.ActualWidth / 64;

            for (int i = 1; i <= iWidth; i++)
            {
                Color color = Colors.White;

                // Columns 1 to 32, 33 to 54 and 55 to 63 each get their own fixed colour, and
                // column 64 is white.
                if (i <= 32)
                    color = (Color)ColorConverter.ConvertFromString("#FF17F317");

                else if (i <= 54)
                    color = (Color)ColorConverter.ConvertFromString("#FFFBFC01");

                else if (i <= 63)
                    color = (Color)ColorConverter.ConvertFromString("#FFE80705");

                else if (i == 64)
                    color = Colors.White;



                double x = i * columnWidth;

                Rect rect = new Rect(x, 3, columnWidth - 2, volumeControl.ActualHeight - 4);
                Pen pen = new Pen(new SolidColorBrush(color), 0.5);
                SolidColorBrush newBrush = new SolidColorBrush(color);

                drawingContext.DrawRectangle(newBrush, pen, rect);
            }
        }
    
    }
}
