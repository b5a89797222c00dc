/*
 * Turns a stream of samples pushed in from outside into a peak or RMS level shown on a
 * ProgressBar. Start runs a DispatcherTimer, and each tick raises the bubbling NextMeasure event
 * so a handler can call ProcessMeasurement, which keeps the window's maximum and sum of squares.
 * After enough ticks the RMS is computed and Value is set to the peak or the RMS, which
 * invalidates the attached DrawingAdorner. Its render then calls Reset to open the next window.
 * Stop clears everything and drops Value to zero.
 */
using System;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows;
using System.Windows.Threading;
using System.Xaml;

namespace GroupTalk.UserControls
{
    public class VolumeControl : ProgressBar
    {
        public enum DisplayStyleEnum
        {
            Peak,
            RMS,
            Both
        };
      
        #region Fields

        /// <summary>
        /// Ticks counted in the current window; also the divisor for the mean of squares.
        /// </summary>
        int measureCounter = 0;
        /// <summary>
        /// Sum of squared measurements in the current window.
        /// </summary>
        double runningTotal = 0;
        double rmsValue = 0;
        double peakValue = 0;
        /// <summary>
        /// Created on Loaded; until then, value changes trigger no redraw.
        /// </summary>
        DrawingAdorner da = null;

        DispatcherTimer dispatcherTimer;

        #endregion
        
        #region Events

        /// <summary>
        /// Raised on each timer tick to ask listeners for the next sample.
        /// </summary>
        public static RoutedEvent NextMeasureEvent;
        public event RoutedEventHandler NextMeasure
        {
            add { AddHandler(NextMeasureEvent, value); }
            remove { RemoveHandler(NextMeasureEvent, value); }
        }
        #endregion

        #region Dependency Properties

        /// <summary>
        /// Milliseconds between indicator updates; divided by MeasureInterval to get the number of
        /// ticks per window.
        /// </summary>
        public static readonly DependencyProperty RefreshIntervalProperty =
            DependencyProperty.Register("RefreshInterval",
            typeof(int),
            typeof(VolumeControl),
            new PropertyMetadata(100));

        /// <summary>
        /// Timer period in milliseconds; it must be non-zero, since each tick divides
        /// RefreshInterval by it.
        /// </summary>
        public static readonly DependencyProperty MeasureIntervalProperty =
            DependencyProperty.Register("MeasureInterval",
            typeof(int),
            typeof(VolumeControl),
            new PropertyMetadata(10));

        public static readonly DependencyProperty DisplayStyleProperty =
            DependencyProperty.Register("DisplayStyle",
            typeof(DisplayStyleEnum),
            typeof(VolumeControl),
            new PropertyMetadata(DisplayStyleEnum.Peak));

        public static readonly DependencyProperty MinColorProperty =
            DependencyProperty.Register("MinColor",
            typeof(Color),
            typeof(VolumeControl),
            new PropertyMetadata(ColorConverter.ConvertFromString("Green")));

        public static readonly DependencyProperty MaxColorProperty =
            DependencyProperty.Register("MaxColor",
            typeof(Color),
            typeof(VolumeControl),
            new PropertyMetadata(ColorConverter.ConvertFromString("Red")));

        public static readonly DependencyProperty RmsColorProperty =
            DependencyProperty.Register("RmsColor",
            typeof(Color),
            typeof(VolumeControl),
            new PropertyMetadata(ColorConverter.ConvertFromString("Blue")));

        #endregion

        #region Constructor

        static VolumeControl()
        {
            NextMeasureEvent = EventManager.RegisterRoutedEvent("NextMeasure",
                RoutingStrategy.Bubble,
                typeof(RoutedEventHandler),
                typeof(VolumeControl));
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);

            Loaded += new RoutedEventHandler(this_Loaded);
            Unloaded += new RoutedEventHandler(this_Unloaded);
            ValueChanged += new RoutedPropertyChangedEventHandler<double>(this_ValueChanged);
        }

        #endregion

        #region Event Handlers

        private void this_Loaded(object sender, RoutedEventArgs e)
        {
            // Attaching needs an adorner layer above the control, which is available once it is
            // loaded; Stop then zeroes Value so the bar starts empty.
            AttachDrawingAdorner();
            Stop();
        }

        private void this_Unloaded(object sender, RoutedEventArgs e)
        {
            Stop();
        }

        private void this_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Value changes come from UpdateIndicators and Stop; redrawing the adorner is what
            // shows them, and its OnRender also resets the window.
            if (da != null)
                da.InvalidateVisual();
        }

        #endregion

        #region Public Methods

        public void Reset()
        {
            rmsValue = 0;
            peakValue = 0;
            measureCounter = 0;
            runningTotal = 0;
        }

        public void Start()
        {
            // Clearing first keeps samples from before Start out of the first window.
            Reset();

            // The DispatcherTimer fires an event throughout the intrval.
            // It terminates if the IsEnabled property is set to FALSE
            //
            dispatcherTimer = new DispatcherTimer();
            dispatcherTimer.Tick +=
                new EventHandler(dispatcherTimer_Tick);
            // The fifth argument is milliseconds, so the default ticks every 10 ms.
            dispatcherTimer.Interval = new TimeSpan(0, 0, 0, 0, MeasureInterval);
            dispatcherTimer.Start();
        }

        public void Stop()
        {
            Reset();
            
            if (dispatcherTimer != null)
            {
                if (dispatcherTimer.IsEnabled == true)
                {
                    dispatcherTimer.Stop();
                    dispatcherTimer.Tick -= new EventHandler(dispatcherTimer_Tick);
                    dispatcherTimer = null;
                }
            }

            // Setting Value to zero triggers one more adorner render, which skips the bar because
            // Value is not positive.
            Value = 0;
        }

        private void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            // Fire away.
            //
            RoutedEventArgs args = new RoutedEventArgs(VolumeControl.NextMeasureEvent);
            // Raised before the tick is counted, so a handler that calls ProcessMeasurement
            // synchronously adds its sample to this window.
            RaiseEvent(args);

            measureCounter = measureCounter + 1;
            // Integer division: with the defaults of 100 and 10 a window is 10 ticks, and with
            // MeasureInterval 30 it is 3. Until the adorner's render resets the counter, every
            // later tick recomputes and republishes.
            if (measureCounter >= (RefreshInterval / MeasureInterval))
            {
                // RMS of the window; for example, samples 3 and 4 give sqrt(25/2), about 3.54.
                // Ticks with no sample still count in the divisor.
                rmsValue = Math.Sqrt(runningTotal / measureCounter);
                UpdateIndicators();
            }
        }

        public void ProcessMeasurement(double newMeasurement)
        {
            // Peak is the largest sample since the last Reset; since it starts from zero, negative
            // samples never set it.
            if (newMeasurement > peakValue)
                peakValue = newMeasurement;

            runningTotal += (newMeasurement * newMeasurement);
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Requires an adorner layer above the control in the visual tree, which GetAdornerLayer
        /// looks up from this element.
        /// </summary>
        private void AttachDrawingAdorner()
        {
            AdornerLayer layer = AdornerLayer.GetAdornerLayer(this);
            da = new DrawingAdorner(this);
            layer.Add(da);
        }

        private void UpdateIndicators()
        {
            // Both shows the peak as the bar; the RMS marker is drawn separately by the adorner.
            if ((DisplayStyle == DisplayStyleEnum.Peak)
                || (DisplayStyle == DisplayStyleEnum.Both))
            {
                Value = peakValue;
            }

            else if (DisplayStyle == DisplayStyleEnum.RMS)
            {
                Value = rmsValue;
            }
        }

        #endregion

        #region Public Properties

        public double RmsValue
        {
            get { return rmsValue; }
        }

        public double PeakValue
        {
            get { return peakValue; }
        }

        // Read/Write: Formula to apply before recalculting the result
        // 
        public DisplayStyleEnum DisplayStyle
        {
            get
            {
                // The stored value is converted back to the enum through its name.
                return (DisplayStyleEnum)Enum.Parse(
                    typeof(DisplayStyleEnum),
                    GetValue(DisplayStyleProperty).ToString());
            }
            set
            {
                SetValue(DisplayStyleProperty, value);
            }
        }

        public int RefreshInterval
        {
            get { return (int)GetValue(RefreshIntervalProperty); }
            set { SetValue(RefreshIntervalProperty, value); }
        }

        public int MeasureInterval
        {
            get { return (int)GetValue(MeasureIntervalProperty); }
            set { SetValue(MeasureIntervalProperty, value); }
        }

        public Color MinColor
        {
            get { return (Color)GetValue(MinColorProperty); }
            set { SetValue(MinColorProperty, value); }
        }

        public Color MaxColor
        {
            get { return (Color)GetValue(MaxColorProperty); }
            set { SetValue(MaxColorProperty, value); }
        }

        public Color RmsColor
        {
            get { return (Color)GetValue(RmsColorProperty); }
            set { SetValue(RmsColorProperty, value); }
        }
        #endregion
    }
}
