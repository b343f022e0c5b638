// Stand-in for the charting library: a plain chart that draws its series, trend lines and titles
// and nothing more (no axis labels, legend, animation or styling). It redraws whenever a series,
// data point, title or trend line is added or cleared.
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Visifire.Charts
{
    public enum RenderAs
    {
        Column,
        Spline
    }

    public class DataPoint
    {
        public double XValue { get; set; }
        public double YValue { get; set; }
    }

    public class DataSeries
    {
        public RenderAs RenderAs { get; set; }
        public ObservableCollection<DataPoint> DataPoints { get; } = new ObservableCollection<DataPoint>();
    }

    public class Title
    {
        public string Text { get; set; }
        public double FontSize { get; set; } = 12;
        public TextAlignment TextAlignment { get; set; }
        public Thickness Padding { get; set; }
    }

    public class TrendLine
    {
        public double Value { get; set; }
        public double LineThickness { get; set; } = 1;
        public Brush LineColor { get; set; }
    }

    public class Chart : FrameworkElement
    {
        private static readonly Brush SeriesBrush = Brushes.SteelBlue;
        private static readonly Brush TrendLineBrush = Brushes.Red;

        public ObservableCollection<DataSeries> Series { get; } = new ObservableCollection<DataSeries>();
        public ObservableCollection<Title> Titles { get; } = new ObservableCollection<Title>();
        public ObservableCollection<TrendLine> TrendLines { get; } = new ObservableCollection<TrendLine>();

        public Chart()
        {
            Series.CollectionChanged += Series_CollectionChanged;
            Titles.CollectionChanged += Redraw;
            TrendLines.CollectionChanged += Redraw;
        }

        private void Series_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
                foreach (DataSeries series in e.NewItems)
                    series.DataPoints.CollectionChanged += Redraw;
            InvalidateVisual();
        }

        private void Redraw(object sender, NotifyCollectionChangedEventArgs e)
        {
            InvalidateVisual();
        }

        protected override void OnRender(DrawingContext dc)
        {
            double width = ActualWidth, height = ActualHeight;
            dc.DrawRectangle(Brushes.White, null, new Rect(0, 0, width, height));
            var points = Series.SelectMany(s => s.DataPoints).ToList();
            double top = points.Select(p => p.YValue).Concat(TrendLines.Select(t => t.Value)).DefaultIfEmpty(0).Max();
            if (top <= 0)
                top = 1;
            double xMax = Math.Max(1, points.Select(p => p.XValue).DefaultIfEmpty(0).Max());
            double slot = width / xMax;
            Func<double, double> toY = value => height - value / top * height * 0.9;
            foreach (DataSeries series in Series)
            {
                if (series.RenderAs == RenderAs.Column)
                {
                    foreach (DataPoint point in series.DataPoints)
                    {
                        double y = toY(point.YValue);
                        dc.DrawRectangle(SeriesBrush, null, new Rect((point.XValue - 1) * slot + slot * 0.1, y, slot * 0.8, Math.Max(0, height - y)));
                    }
                }
                else
                {
                    Pen pen = new Pen(SeriesBrush, 1.5);
                    Point? previous = null;
                    foreach (DataPoint point in series.DataPoints)
                    {
                        Point current = new Point((point.XValue - 0.5) * slot, toY(point.YValue));
                        dc.DrawEllipse(SeriesBrush, null, current, 2, 2);
                        if (previous != null)
                            dc.DrawLine(pen, previous.Value, current);
                        previous = current;
                    }
                }
            }
            foreach (TrendLine line in TrendLines)
            {
                double y = toY(line.Value);
                dc.DrawLine(new Pen(line.LineColor ?? TrendLineBrush, line.LineThickness), new Point(0, y), new Point(width, y));
            }
            double pixelsPerDip = VisualTreeHelper.GetDpi(this).PixelsPerDip;
            foreach (Title title in Titles)
            {
                FormattedText text = new FormattedText(title.Text ?? "", CultureInfo.CurrentUICulture, FlowDirection.LeftToRight,
                    new Typeface("Segoe UI"), title.FontSize, Brushes.Black, pixelsPerDip);
                text.MaxTextWidth = Math.Max(1, width - title.Padding.Left - title.Padding.Right);
                text.TextAlignment = title.TextAlignment;
                dc.DrawText(text, new Point(title.Padding.Left, title.Padding.Top));
            }
        }
    }
}
