/*
 * Draws an equaliser frequency-response plot on a WPF Canvas: a log-frequency grid with dB lines,
 * a filled curve for the current channel, extra unfilled curves for aux channels, and draggable
 * markers with two Q handles for the current channel's bands and filters. The constructor
 * precomputes log-spaced frequencies. Init creates the markers, and it must run before
 * CurrentChannel is set, since rebinding walks the marker list. Each redraw goes through DrawOne,
 * which removes the channel's old paths, sums filter and band responses in CalcCurve and hands the
 * points to DrawCurve.Draw. Grid and curve paths share the canvas and are told apart by their Tag
 * strings "Coordinate" and "Curve".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Resources;
using System.Windows.Threading;
using System.Windows.Controls.Primitives;
using ACME.Base;
using ACME.Data;
using ACME.Interface;

namespace ACME.UIBase
{
	/// <summary>
	/// Keeps the state of one plot: the canvas it draws on, the current and aux channels, the
	/// marker list, scale limits and layout sizes, which every drawing method reads.
	/// </summary>
	public class EQGraphic
	{
		public Canvas canvas;
		/// <summary>
		/// Channels drawn as extra curves beside the current one; AddAux keeps it free of
		/// duplicates and ReplaceAux rebuilds it in insertion order.
		/// </summary>
		List<IOutputChannelData> auxChannel = new List<IOutputChannelData>();
        IOutputChannelData curr;
        /// <summary>
        /// Markers built by Init: eqCount numbered band markers, then, with drawFilter, "H" and "L"
        /// as the last two; BoundPointToChannel relies on that order.
        /// </summary>
        List<EQTextBlock> DrawPoints;
        public IOutputChannelData CurrentChannel {
            get { return curr; }
            set {
                // Before switching, the old channel's curve is handled: an aux channel keeps its
                // curve but loses the fill, and any other channel has its curve removed. Before
                // the first channel there is no old curve, and the aux curves stay.
                if (curr != value)
                {
                    // Detaches the Q handles so they are not left hanging on a marker whose data
                    // belongs to the old channel.
                    ConnectQHandle(null);
                    if (curr != null && !auxChannel.Contains(curr)) Clear(curr);
                    else
                    {
                        var path = canvas.Children.OfType<Path>().FirstOrDefault(it => it.DataContext == curr && it.Tag?.ToString() == "Curve");
                        if (path != null) (path.Data as PathGeometry).Figures[0].IsFilled = false;
                    }
                    curr = value;
                    // Rebinding also redraws the new channel as current, with its fill and marker
                    // positions.
                    BoundPointToChannel();
                }
            }
        }
        /// <summary>
        /// With no channel, every marker is hidden and unbound. Otherwise each marker gets the
        /// channel as DataContext and its band or filter as Tag. Example with 10 markers and
        /// drawFilter: index 9 takes Lpf, 8 takes Hpf, and if the channel has 5 bands, indices 0–4
        /// take bands 0–4 while 5–7 are hidden, unbound and disabled. Without drawFilter every
        /// index is a band slot.
        /// </summary>
        public void BoundPointToChannel()
        {
            if (curr == null)
            {
                foreach (var pt in DrawPoints)
                {
                    pt.Visibility = Visibility.Hidden;
                    pt.DataContext = null;
                    pt.Tag = null;
                    pt.IsDisable = false;
                }
            }
            else
            {
                for (int i = 0; i < DrawPoints.Count; i++)
                {
                    EQTextBlock dPoint = DrawPoints[i];
                    dPoint.DataContext = curr;
                    if (drawFilter)
                    {
                        // The filter markers are the last two in the list, so their slots come
                        // before the band check.
                        if (i == DrawPoints.Count - 1)
                        {
                            dPoint.Tag = curr.Lpf;
                            dPoint.IsDisable = false;
                        }
                        else if (i == DrawPoints.Count - 2)
                        {
                            dPoint.Tag = curr.Hpf;
                            dPoint.IsDisable = false;
                        }
                        else
                        {
                            if (i < CurrentChannel.EQCount)
                            {
                                dPoint.Tag = curr.EQDatas[i];
                                dPoint.IsDisable = curr.EQDatas[i].Disable;
                            }
                            else
                            {
                                dPoint.Visibility = Visibility.Hidden;
                                dPoint.DataContext = null;
                                dPoint.Tag = null;
                                dPoint.IsDisable = true;
                            }
                        }
                    }
                    else
                    {
                        if (i < CurrentChannel.EQCount)
                        {
                            dPoint.Tag = curr.EQDatas[i];
                            dPoint.IsDisable = curr.EQDatas[i].Disable;
                        }
                        else
                        {
                            dPoint.Visibility = Visibility.Hidden;
                            dPoint.DataContext = null;
                            dPoint.Tag = null;
                            dPoint.IsDisable = true;
                        }
                    }
                }
                // Since curr is now the current channel, DrawOne also repositions the markers
                // through MovePoints.
                DrawOne(curr);
            }
        }
        /// <summary>
        /// Rebinds the aux channels to a new device by channel number. Numbers at or above the
        /// device's OutCount are dropped, the old curves are removed, and AddAux redraws each
        /// channel it keeps.
        /// </summary>
        public void ReplaceAux(IDeviceData data)
        {
            // Copied first because ClearAux empties the list that would otherwise be read.
            var temp = auxChannel.ToList();
            ClearAux();
            foreach (var noc in temp.Select(x => x.OutputChannelNo))
            {
                // Channels are matched by number, so an aux channel on output 3 maps to the new
                // device's output 3; numbers the device lacks are dropped.
                if (noc < data.OutCount) AddAux(data.OutputChannelDatas[(int)noc]);
            }
        }
        public void ClearAux()
        {
            // The current channel's curve stays, as in RemoveAux.
            auxChannel.ForEach(x => { if (x != curr) Clear(x); });
            auxChannel.Clear();
        }
        /// <summary>
        /// A channel already in the list is ignored; a new one is drawn at once.
        /// </summary>
        public void AddAux(IOutputChannelData ch)
        {
            if (!auxChannel.Contains(ch))
            {
                auxChannel.Add(ch);
                DrawOne(ch);
            }
        }
        /// <summary>
        /// If the removed channel is the current one, its curve stays, because it is still drawn as
        /// current.
        /// </summary>
        public void RemoveAux(IOutputChannelData ch)
        {
            auxChannel.Remove(ch);
            if (ch != curr) Clear(ch);
        }

        /// <summary>
        /// Resource lookup. Init uses it for the grid, legend and filter brushes; DrawOne calls it
        /// for a "CurveCH&lt;n&gt;" colour without a null check, so it must be assigned before any
        /// curve is drawn.
        /// </summary>
        public Func<string, object> FindResource; 
        public SolidColorBrush mainBrush, labelBrush, pointBrush;
        public Brush filterPointBrush;
        public RadialGradientBrush actiPointBrush;

        /// <summary>
        /// Scratch buffer of summed dB values, shared by every CalcCurve call and zeroed at the
        /// start of each.
        /// </summary>
        private readonly double[] yValue = new double[Consts.CalcFreqPointCount];
		/// <summary>
		/// Frequencies at which curves are evaluated, spaced evenly on a log scale from 20 Hz;
		/// filled by the constructor.
		/// </summary>
		public double[] CalculateFreqPoint = new double[Consts.CalcFreqPointCount];

        //横坐标轴
        readonly CordValue<int>[] VertFreqLines = {
                                                      new CordValue<int>(20, "20"),
                                                      new CordValue<int>(30, ""),
                                                      new CordValue<int>(40, ""),
                                                      new CordValue<int>(50, "50"),
                                                      new CordValue<int>(60, ""),
                                                      new CordValue<int>(70, ""),
                                                      new CordValue<int>(80, ""),
                                                      new CordValue<int>(90, ""),
                                                      new CordValue<int>(100, "100"),
                                                      new CordValue<int>(200, "200"),
                                                      new CordValue<int>(300, ""),
                                                      new CordValue<int>(400, ""),
                                                      new CordValue<int>(500, "500"),
                                                      new CordValue<int>(600, ""),
                                                      new CordValue<int>(700, ""),
                                                      new CordValue<int>(800, ""),
                                                      new CordValue<int>(900, ""),
                                                      new CordValue<int>(1000, "1K"),
                                                      new CordValue<int>(2000, "2K"),
                                                      new CordValue<int>(3000, ""),
                                                      new CordValue<int>(4000, ""),
                                                      new CordValue<int>(5000, "5K"),
                                                      new CordValue<int>(6000, ""),
                                                      new CordValue<int>(7000, ""),
                                                      new CordValue<int>(8000, ""),
                                                      new CordValue<int>(9000, ""),
                                                      new CordValue<int>(10000, "10K"),
                                                      new CordValue<int>(20000, "20K"),
                                                  };
        /// <summary>
        /// Pixels per unit of natural-log frequency across the grid. With the default 1020 px width
        /// and ln(20000) − ln(20) ≈ 6.908, this is about 147.7, so 1 kHz lands (ln 1000 − ln 20) ×
        /// 147.7 ≈ 577.6 px right of the left margin.
        /// </summary>
        public double ratioX
        {
            get { return CanvasAreaWidth / (Math.Log(VertFreqLines[VertFreqLines.Length-1].value) - Math.Log(VertFreqLines[0].value)); }
        }
        /// <summary>
        /// upLimit and downLimit set the dB range that fills the area height; both the vertical
        /// scale and the 0 dB position come from them.
        /// </summary>
        int upLimit = 20, downLimit = -20; 
        int drawUpLimit = 15, drawDownLimit = -15;
        /// <summary>
        /// Pixels per dB: 280 / (20 − (−20)) = 7 with the defaults.
        /// </summary>
        public double ratioY
        {
            get { return CanvasAreaHeight / (upLimit - downLimit); }
        }

        /// <summary>
        /// Distance of 0 dB below the area top: 7 × 20 = 140 px with the defaults.
        /// </summary>
        public double yCenter { get { return ratioY * upLimit; } }
        /// <summary>
        /// The +20 and −20 lines start with drawing off; SetHorDBLinesLimit recomputes every draw
        /// flag.
        /// </summary>
        readonly CordValue<int>[] HorDBLines = {
                                                   new CordValue<int>(20, "+20") { draw = false },
                                                   new CordValue<int>(15, "+15"),
                                                   new CordValue<int>(10, "+10", true),
                                                   new CordValue<int>(5, "+5"),
                                                   new CordValue<int>(0, "0"),
                                                   new CordValue<int>(-5, "-5"),
                                                   new CordValue<int>(-10, "-10", true),
                                                   new CordValue<int>(-15, "-15"),
                                                   new CordValue<int>(-20, "-20") { draw = false}
                                               };
        /// <summary>
        /// A line is drawn only if its value lies within [drawDown, drawUp]. With the defaults the
        /// scale spans +20 to −15, so ratioY becomes 280 / 35 = 8 px per dB and the lines +15
        /// through −15 are drawn. Only fields change here; DrawCoordinate and the curves must be
        /// redrawn to show the new scale.
        /// </summary>
        public void SetHorDBLinesLimit(int calcUp=20, int calcDown=-15, int drawUp=15, int drawDown=-15)
        {
            for (int i = 0; i < HorDBLines.Length; i++)
            {
                if (HorDBLines[i].value > drawUp || HorDBLines[i].value < drawDown) HorDBLines[i].draw = false;
                else HorDBLines[i].draw = true;
            }
            upLimit = calcUp;
            downLimit = calcDown;
            drawUpLimit = drawUp;
            drawDownLimit = drawDown;
        }

        /// <summary>
        /// Draws the grid: a vertical line per frequency and a horizontal line per dB value whose
        /// draw flag is set (dashed where dot is set), with the frequency legends below the area
        /// and the dB legends in the left margin. The grid of an earlier call is removed first.
        /// </summary>
        public void DrawCoordinate()
        {
            // The removals are materialised with ToList so the Children collection is not changed
            // while it is being enumerated.
            foreach (var path in canvas.Children.OfType<Path>().Where(it => it.Tag?.ToString() == "Coordinate").ToList()) RemovePath(path);
            foreach (var tb in canvas.Children.OfType<TextBlock>().Where(it => it.Tag?.ToString() == "Coordinate").ToList()) RemoveTextBlock(tb);
            Brush lineBrush = mainBrush ?? Brushes.SteelBlue, legendBrush = labelBrush ?? Brushes.SteelBlue;
            double top = CanvasYReservedTop, bottom = CanvasYReservedTop + CanvasAreaHeight;
            double left = CanvasXReservedLeft, right = CanvasXReservedLeft + CanvasAreaWidth;
            foreach (var line in VertFreqLines)
            {
                if (!line.draw) continue;
                // Same log mapping as ratioX, so grid lines, curves and markers line up.
                double x = (Math.Log(line.value) - Math.Log(VertFreqLines[0].value)) * ratioX + left;
                AddCoordinateLine(new Point(x, top), new Point(x, bottom), lineBrush, line);
                // A NaN width makes the legend auto-sized and left-aligned, nudged left so it sits
                // under its line.
                if (line.text != "") AddCoordinateText(line.text, x - LegendX_TextShiftLeft, bottom + LegendX_TextShiftDown, double.NaN, legendBrush);
            }
            foreach (var line in HorDBLines)
            {
                if (!line.draw) continue;
                // With the default limits, 0 dB maps to (20 − 0) × 7 + 15 = 155 px from the canvas
                // top.
                double y = (upLimit - line.value) * ratioY + top;
                AddCoordinateLine(new Point(left, y), new Point(right, y), lineBrush, line);
                // Right-aligned in the left margin, LegendY_TextShiftLeft short of the grid.
                AddCoordinateText(line.text, 0, y - LegendFontSize + LegendY_TextShiftDown, left - LegendY_TextShiftLeft, legendBrush);
            }
        }

        /// <summary>
        /// Z-index 0 keeps the grid beneath aux curves (1) and the current curve (4).
        /// </summary>
        void AddCoordinateLine(Point from, Point to, Brush brush, CordValue<int> cord)
        {
            var path = new Path
            {
                Data = new LineGeometry(from, to),
                Stroke = brush,
                // Lines without a legend are the fainter minor lines.
                StrokeThickness = cord.text == "" ? 0.5 : 1,
                SnapsToDevicePixels = true,
                Tag = "Coordinate"
            };
            // Lines flagged dot are drawn as 2-on, 2-off dashes.
            if (cord.dot) path.StrokeDashArray = new DoubleCollection { 2, 2 };
            Panel.SetZIndex(path, 0);
            canvas.Children.Add(path);
        }

        /// <summary>
        /// A finite width right-aligns the text inside that width, which the dB legends use to end
        /// just short of the grid; NaN gives an auto-sized, left-aligned block.
        /// </summary>
        void AddCoordinateText(string text, double left, double top, double width, Brush brush)
        {
            var tb = new TextBlock
            {
                Text = text,
                FontSize = LegendFontSize,
                Foreground = brush,
                Width = width,
                TextAlignment = double.IsNaN(width) ? TextAlignment.Left : TextAlignment.Right,
                IsHitTestVisible = false,
                Tag = "Coordinate"
            };
            Canvas.SetLeft(tb, left);
            Canvas.SetTop(tb, top);
            canvas.Children.Add(tb);
        }

        /// <summary>
        /// Distance of between edge and DB scale, used to fill X-Axis's Legends(AudioFreq)
        /// </summary>
        public double CanvasXReservedLeft { get; set; } = 30;
        public double CanvasXReservedRight { get; set; } = 15;
        public double CanvasYReservedTop { get; set; } = 15;
        public double CanvasYReservedBottom { get; set; } = 15;
        /// <summary>
        /// Number of band markers Init builds; changing EQCount takes effect on the next Init.
        /// </summary>
        int eqCount = Consts.MAX_EQCount;
        public int EQCount
        {
            get { return eqCount; }
            set
            {
                eqCount = value;
            }
        }
        /// <summary>
        /// Width of curve drawpanel
        /// </summary>
        public double CanvasAreaWidth { get; set; } = 1020;
        /// <summary>
        /// Height of curve drawpanel
        /// </summary>
        public double CanvasAreaHeight { get; set; } = 280;
        
        public int LegendFontSize { get; set; } = 12;
        
        public double LegendY_TextShiftLeft { get; set; } = 3;
        public double LegendY_TextShiftDown { get; set; } = 2;
        public double LegendX_TextShiftLeft { get; set; } = 5;
        public double LegendX_TextShiftDown { get; set; } = -2;

        /// <summary>
        /// Marker radius. Markers are offset by it so their centre sits on the point, and
        /// ConnectQHandle uses it to find that centre.
        /// </summary>
        public double PointRadiu { get; set; } = 7;
        public double PointFontSize { get; set; } = 12;

        /// <summary>
        /// When set, Init adds "H" and "L" filter markers after the band markers.
        /// </summary>
        bool drawFilter = false;
        /// <summary>
        /// When false, the Q handles stay hidden whatever marker is active.
        /// </summary>
        bool drawQHandle = true;
        QHandle QHandleLeft = new QHandle { HandleSide = HorizontalAlignment.Left }, QHandleRight = new QHandle { HandleSide = HorizontalAlignment.Right };

        /// <summary>
        /// The step is ln(20000/20) divided by CalcFreqPointCount, and point i is 20·e^(i·step), so
        /// point 0 is 20 Hz, the midpoint is about 20·√1000 ≈ 632 Hz, and the last point is one
        /// step short of 20 kHz. Values are rounded to single precision by the float cast.
        /// </summary>
        public EQGraphic(Canvas cvs, int eqCount = Consts.MAX_EQCount, bool drawFilter = false, bool drawQHandle = true) {
            canvas = cvs;
            double freqStep =
                (Math.Log(VertFreqLines[VertFreqLines.Length - 1].value) - Math.Log(VertFreqLines[0].value)) /
                Consts.CalcFreqPointCount;
            for (int i = 0; i < Consts.CalcFreqPointCount; i++)
            {
                CalculateFreqPoint[i] = 
                    (float) Math.Exp(Math.Log(VertFreqLines[0].value) + i * freqStep);
            }
            this.eqCount = eqCount;
            this.drawFilter = drawFilter;
            this.drawQHandle = drawQHandle;
        }

        /// <summary>
        /// Loads brushes with fallbacks when a lookup is set, then rebuilds all markers;
        /// ClearPoints runs first so a second Init leaves no earlier markers or handles behind.
        /// </summary>
        public void Init() {
            if (FindResource != null) {
                mainBrush = FindResource("CurveCordBrush") as SolidColorBrush ?? Brushes.SteelBlue;
                labelBrush = FindResource("CurveLegendBrush") as SolidColorBrush ?? Brushes.SteelBlue;
                filterPointBrush = FindResource("CurveFilterPointFillBrush") as SolidColorBrush ?? Brushes.GreenYellow;
            }
            ClearPoints();
            DrawPoints = new List<EQTextBlock>();
            // Band markers are numbered from 1.
            for (uint i = 0; i < eqCount; i++)
            {
                DrawPoints.Add(new EQTextBlock(i + 1));
            }
            if (drawFilter)
            {
                DrawPoints.Add(new EQTextBlock("H") { IsFilter = true, NormalBackground = filterPointBrush });
                DrawPoints.Add(new EQTextBlock("L") { IsFilter = true, NormalBackground = filterPointBrush });
            }

            foreach (var pt in DrawPoints)
            {
                pt.Radius = PointRadiu;
                canvas.Children.Add(pt);
            }
            // The Q handles are added after the markers, which places them later in the canvas's
            // child order.
            canvas.Children.Add(QHandleLeft);
            canvas.Children.Add(QHandleRight);
        }
        /// <summary>
        /// Removes every EQTextBlock on the canvas plus this plot's two Q handles.
        /// </summary>
        void ClearPoints()
        {
            var tbs = canvas.Children.OfType<EQTextBlock>().ToList();
            foreach (var pt in tbs)
                canvas.Children.Remove(pt);
            canvas.Children.Remove(QHandleLeft);
            canvas.Children.Remove(QHandleRight);
        }

        /// <summary>
        /// With no channel, every path tagged "Curve" is removed. Otherwise paths are matched by
        /// OutputChannelNo rather than by reference, so any curve whose channel has that number is
        /// removed.
        /// </summary>
        void Clear(IOutputChannelData ch = null)
        {
            List<Path> paths;
            if (ch == null) paths = canvas.Children.OfType<Path>().Where(it => it.Tag?.ToString() == "Curve").ToList();
            else paths = canvas.Children.OfType<Path>().Where(it => it.DataContext is IOutputChannelData && (it.DataContext as IOutputChannelData).OutputChannelNo == ch.OutputChannelNo && it.Tag?.ToString() == "Curve").ToList();
            foreach (var path in paths) canvas.Children.Remove(path);
        }
        
		/// <summary>
		/// Size of Curve by freq
		/// </summary>
		Point[] CalcCurve(IOutputChannelData channel, bool calcThrough = false)
		{
			// The buffer is shared, so leftovers from the previous channel must be cleared before
			// summing.
			for (int i = 0; i < Consts.CalcFreqPointCount; i++)
				yValue[i] = 0;
			IFilterData hpf;
			hpf = channel.Hpf;
			// A NonFilter slope skips the high-pass entirely, adding 0 dB everywhere.
			if (hpf.FilterSloper != FilterSloperValue.NonFilter)
			{
				// Both w0 and w are divided by the same 48000, so only the ratio f0/f affects the
				// result. The order N0 is the slope's integer value plus one.
				double w0 = 2 * Math.PI * hpf.Frequency / 48000;
				switch(hpf.FilterType)
				{
					case FilterType.FIR:
						double N0 = (int)hpf.FilterSloper + 1;
						for (int i = 0; i < Consts.CalcFreqPointCount; i++)
						{
							double w = 2 * Math.PI * CalculateFreqPoint[i] / 48000;
							// At f = f0 this gives 1/√2, about −3.01 dB, falling more steeply
							// below f0 as N0 grows.
							double H0 = 1 / Math.Sqrt(1 + Math.Pow(w0 / w, 2 * N0));
							H0 = Math.Log10(H0) * 20;
							yValue[i] += H0;
						}
						break;
					case FilterType.Chebyshev:
						N0 = (int)hpf.FilterSloper + 1;
						for (int i = 0; i < Consts.CalcFreqPointCount; i++)
						{
							double w = 2 * Math.PI * CalculateFreqPoint[i] / 48000;
							var H0 = 0d;
							if (hpf.FilterSloper == FilterSloperValue.SixDB)
								H0 = 1 / (Math.Sqrt(1 + Math.Pow(w0 / w, 2)));
							else
								H0 = 1 / (1 + Math.Pow((w0 / w),N0));
							H0 = Math.Log10(H0)*20;
							yValue[i] += H0;
						}
						break;
					case FilterType.Bessel:
						N0 = (int)hpf.FilterSloper + 1;
						for (int i = 0; i < Consts.CalcFreqPointCount; i++)
						{
							double w = 2 * Math.PI * CalculateFreqPoint[i] / 48000;
							var H0 = 0d;
							if (hpf.FilterSloper == FilterSloperValue.SixDB)
								H0 = 1 / (Math.Sqrt(1 + Math.Pow((w0 / w), 2)));
							else 
								H0 = (N0 * 2 - 1) / (N0 * 2 - 1 + Math.Pow((w0 / w),N0));
							H0 = Math.Log10(H0) * 20;
							yValue[i] += H0;
						}
						break;
				}
			}
			var lpf = channel.Lpf;
			if (lpf.FilterSloper != FilterSloperValue.NonFilter)
			{
				// The low-pass mirrors the high-pass cases with the ratio inverted to f/fc, so its
				// attenuation grows above the cutoff.
				double wc = 2 * Math.PI * lpf.Frequency / 48000;
				double Nc = (int)lpf.FilterSloper + 1;
				var H1 = 0d;
				switch (lpf.FilterType)
				{
					case FilterType.FIRLow:
						for (int i = 0; i < Consts.CalcFreqPointCount; i++)
						{
							double w = 2 * Math.PI * CalculateFreqPoint[i] / 48000;
							var temp = 1 / Math.Sqrt(1 + Math.Pow(w / wc, 2 * Nc));
							H1 = Math.Log10(temp) * 20;
							yValue[i] += H1;
						}
						break;
					case FilterType.ChebyshevLow:
						for (int i = 0; i < Consts.CalcFreqPointCount; i++)
						{
							double w = 2 * Math.PI * CalculateFreqPoint[i] / 48000;
							var temp = 0d;
							if (lpf.FilterSloper == FilterSloperValue.SixDB)
								temp = 1 / Math.Sqrt(1 + Math.Pow(w / wc, 2));
							else
								temp = 1 / (1 + Math.Pow(w / wc, Nc));
							H1 = Math.Log10(temp) * 20;
							yValue[i] += H1;
						}
						break;
					case FilterType.BesselLow:
						for (int i = 0; i < Consts.CalcFreqPointCount; i++)
						{
							double w = 2 * Math.PI * CalculateFreqPoint[i] / 48000;
							var temp = 0d;
							if (lpf.FilterSloper == FilterSloperValue.SixDB)
								temp = 1 / Math.Sqrt(1 + Math.Pow(w / wc, 2));
							else
								temp = (Nc * 2 - 1) / (Nc * 2 - 1 + Math.Pow(w / wc, Nc));
							H1 = Math.Log10(temp) * 20;
							yValue[i] += H1;
						}
						break;
				}
			}
            // Bands are added unless both the channel is Through and calcThrough is set. DrawOne's
            // second Through pass therefore gets the filters-only response, while its first pass
            // includes the bands.
            if (!channel.Through || !calcThrough) {
                double omega = 2 * Math.PI;
                for (uint j = 0; j < channel.EQCount; j++) {
                    var eq = channel.EQDatas[(int) j];
                    // QValue is held in hundredths: 141 means Q = 1.41.
                    double q = eq.QValue / 100.0;
                    double omega_c_zero = omega * eq.Frequency;
                    // k = 10^(dB/40), so k² is the linear amplitude gain. For +6 dB, k ≈ 1.413 and
                    // k² ≈ 1.995.
                    double k = Math.Pow(10, GainValueToDB.FromEQDB(eq.Gain) / 40);
                    double kPow = k * k;
                    double omega_c_zeroPow = omega_c_zero * omega_c_zero;
                    double omega_c_zeroPow3 = Math.Pow(omega_c_zero, 3);
                    double qPow = q * q;
                    // This term vanishes at 0 dB gain, when k = 1. The numerator then equals the
                    // denominator and the band adds exactly 0 dB at every frequency.
                    double __1 = (kPow - 1) / (k * q);
                    for (int i = 0; i < Consts.CalcFreqPointCount; i++) {
                        double calcOmega = omega * CalculateFreqPoint[i];
                        double calcOmegaPow = calcOmega * calcOmega;
                        double threeLeftValue = (omega_c_zeroPow - calcOmegaPow) * (omega_c_zeroPow - calcOmegaPow);
                        double __2 = omega_c_zeroPow / qPow * calcOmegaPow;
                        double __3 = omega_c_zeroPow3 * calcOmega - omega_c_zero * calcOmegaPow * calcOmega;
                        // Peaking-band magnitude in dB. At the centre frequency threeLeftValue and
                        // __3 are zero, leaving 20·log10(__2 / (__2/k²)) = 20·log10(k²), which is
                        // the band's own gain. Far from the centre threeLeftValue dominates and
                        // the result tends to 0 dB.
                        double DB =
                            20 *
                            Math.Log10(Math.Sqrt((threeLeftValue + __2) * (threeLeftValue + __2) + __1 * __1 * __3 * __3) /
                                       (threeLeftValue + __2 / kPow));
                        yValue[i] += DB;
                    }
                }
            }
			// Evenly spaced x positions match the evenly log-spaced frequencies. y subtracts dB
			// from the 0 dB line, so +6 dB at 7 px/dB is drawn 42 px above it; values beyond the
			// limits are not clipped.
			var returnPoint = new Point[Consts.CalcFreqPointCount];
			for (int i = 0; i < Consts.CalcFreqPointCount; i++)
			{
				returnPoint[i] =
					new Point((float)(i * CanvasAreaWidth / Consts.CalcFreqPointCount) + CanvasXReservedLeft,
					          yCenter - (float)yValue[i] * ratioY + CanvasYReservedTop);
			}
			return returnPoint;
		}

	    /// <summary>
	    /// The channel's old curves are always removed; a channel that is neither current nor aux
	    /// is only erased. Channel number 0 looks up "CurveCH1", which must hold a Color, and a
	    /// null lookup result falls back to red.
	    /// </summary>
	    public void DrawOne(IOutputChannelData ch)
	    {
            Clear(ch);
	        if (ch == curr || auxChannel.Contains(ch))
	        {
                object brushByCh = FindResource("CurveCH" + (ch.OutputChannelNo + 1));
                var brush = brushByCh == null ? Brushes.Red : new SolidColorBrush((Color)brushByCh);
                // In Through mode the full response is drawn dark grey and dotted, and a second
                // curve in the channel colour shows the filters alone.
                var mainBrushByCh = ch.Through ? Brushes.DarkGray : brush;
				var sca_pts = CalcCurve(ch);
                var mainPath = DrawCurve.Draw(canvas, sca_pts, 1, mainBrushByCh, ch, ch.Through ? new DoubleCollection { 1, 3 } : null);
				if (ch.Through)
				{
					var ord_pts = CalcCurve(ch, true);
                    DrawCurve.Draw(canvas, ord_pts, 1, brush, ch, null);
				}
	            if (ch == curr)
	            {
                    MovePoints();
                    Panel.SetZIndex(mainPath,4);
                    var figure = (mainPath.Data as PathGeometry).Figures[0];
                    // Unstroked segments drop to the 0 dB line at both ends and close the figure,
                    // so the fill shades the area between the curve and 0 dB without drawing extra
                    // lines.
                    figure.Segments.Add(new LineSegment(new Point(CanvasAreaWidth + CanvasXReservedLeft, yCenter + CanvasYReservedTop), false));
                    figure.Segments.Add(new LineSegment(new Point(CanvasXReservedLeft, yCenter + CanvasYReservedTop), false));
                    figure.Segments.Add(new LineSegment(figure.StartPoint, false));
                    figure.IsClosed = true;
                    figure.IsFilled = true;
                    // Same colour as the curve at 20% opacity.
                    mainPath.Fill =
                        new SolidColorBrush() {
                            Color = mainBrushByCh.Color,
                            Opacity = 0.2 
                        };
	            }
	            else
	            {
                    // Aux curves sit above the grid (0) but below the current curve (4).
                    Panel.SetZIndex(mainPath, 1);
                }
	        }
	    }

        /// <summary>
        /// Re-entrancy guard: a DrawEQCurve call made while one is running returns without drawing;
        /// the finally block resets it even if drawing throws.
        /// </summary>
        public bool Drawing = false;
		public void DrawEQCurve(bool redrawAll = true)
		{
		    if (Drawing) return;
            Drawing = true;
		    try
		    {
                if (CurrentChannel != null)
		        {
                    DrawOne(CurrentChannel);
                }
                if (redrawAll)
		        {
                    foreach (var aux in auxChannel)
		            {
		                // The current channel was already drawn above with its fill.
		                if (aux == CurrentChannel) continue;
                        DrawOne(aux);
		            }
		        }
            }
		    finally
		    {
                Drawing = false;
		    }
		}

        /// <summary>
        /// Only markers bound to a band get handles. They sit 30 px below the marker's top,
        /// symmetric about its centre.
        /// </summary>
        public void ConnectQHandle(EQTextBlock tb)
        {
            if (tb != null && tb.Tag is EQData)
            {
                QHandleLeft.ParentPoint = QHandleRight.ParentPoint = tb;
                double top = Canvas.GetTop(tb);
                double qTop = top + 30;
                Canvas.SetTop(QHandleLeft, qTop);
                Canvas.SetTop(QHandleRight, qTop);
                EQData data = tb.Tag as EQData;
                double qLeftRight = Canvas.GetLeft(tb) + PointRadiu;
                // Higher Q brings the handles closer. QValue 100 gives a 70 px offset, so the
                // handles are 80 px each side of the centre; QValue 1500 gives 0, leaving them 10
                // px each side.
                double qOffset = (1500 - data.QValue) / 20.0;
                Canvas.SetLeft(QHandleLeft, qLeftRight - qOffset - 10);
                Canvas.SetLeft(QHandleRight, qLeftRight + qOffset + 10);
                if (data == null || data.Gain == 0 || !drawQHandle)
                {
                    QHandleLeft.Visibility = QHandleRight.Visibility = Visibility.Hidden;
                }
                else
                {
                    QHandleLeft.Visibility = QHandleRight.Visibility = Visibility.Visible;
                }
            }
            else
            {
                QHandleLeft.ParentPoint = QHandleRight.ParentPoint = null;
                QHandleLeft.Visibility = QHandleRight.Visibility = Visibility.Hidden;
            }
        }
        void DrawPoint(object Data) {
			double db = 0.0;
			double freq = 0.0;
		    string No = "";

		    if (Data is EQData)
			{
				var eqData = Data as EQData;
				freq = eqData.Frequency;
				db = GainValueToDB.FromEQDB(eqData.Gain);
				No = eqData.DisplayNo.ToString();
			}
		    else if (Data is FilterData)
		    {
                var Filter = Data as FilterData;
                freq = Filter.Frequency;
                db = Filter is HpfFilterData ? -6 : -10;
                No = Filter is HpfFilterData ? "H" : "L";
            }
            double x = ((Math.Log(freq) - Math.Log(VertFreqLines[0].value)) * ratioX) + CanvasXReservedLeft;
			double y = ((upLimit - db) * ratioY) + CanvasYReservedTop;
            EllipseGeometry myEllipseGeometry = new EllipseGeometry
                {
                    RadiusX = PointRadiu,
                    RadiusY = PointRadiu,
                    Center = new Point(x, y)
                };

            Path point = new Path {
                Stroke = Brushes.Black,
                StrokeThickness = 1,
                Fill = pointBrush,
                Tag = Data
            };
            point.Data = myEllipseGeometry;
            point.MouseEnter += (s, e) => {
                Path path = s as Path;
                path.Fill = actiPointBrush;
                (path.Data as EllipseGeometry).RadiusX++;
                (path.Data as EllipseGeometry).RadiusY++;
            };
            point.MouseLeave += (s, e) => {
                Path path = s as Path;
                path.Fill = pointBrush;
                (path.Data as EllipseGeometry).RadiusX--;
                (path.Data as EllipseGeometry).RadiusY--;
            };
            TextBlock tb = new TextBlock {
                Text = No,
                TextAlignment = TextAlignment.Center,
                Foreground = Brushes.Black,
                FontSize = 10,
                Width = 12,
                Height = 12,
                Background = pointBrush
            };
            tb.Clip = new EllipseGeometry(new Point(6, 6), 6, 6);
            Canvas.SetTop(tb, y - 6);
            Canvas.SetLeft(tb, x - 6);
            tb.Tag = Data;
            canvas.Children.Add(tb);
		}

		/// <summary>
		/// Repositions every marker, then shows the Q handles only if some band marker is active,
		/// that band's gain is non-zero and drawQHandle is set. When several markers are active,
		/// the last one in the list keeps the handles.
		/// </summary>
		void MovePoints() {
            bool someEQPointHasMove = false;
            EQData dataOne = null;
            foreach (EQTextBlock point in DrawPoints)
			{
                MovePoint(point);

                var data = point.Tag as EQData;
                if (data != null) {
                    if (point.IsActive) {
                        someEQPointHasMove = true;
                        ConnectQHandle(point);
                        dataOne = data;
                    }
                }
			}

            if (!someEQPointHasMove || (dataOne != null && dataOne.Gain == 0) || !drawQHandle)
            {
                QHandleLeft.Visibility = QHandleRight.Visibility = Visibility.Hidden;
            }
            else
            {
                QHandleLeft.Visibility = QHandleRight.Visibility = Visibility.Visible;
            }
		}

		/// <summary>
		/// Centres the marker on its band's frequency and gain. Filter markers sit at fixed
		/// heights, −6 dB for the high-pass and −10 dB for the low-pass. Example: 1 kHz at 0 dB
		/// with default sizes maps to centre (607.6, 155), so the marker's Left is 600.6 and Top is
		/// 148.
		/// </summary>
		void MovePoint(EQTextBlock point)
		{
			double db = 0.0;
			double freq = 0.0;
		    EQData eq = point.Tag as EQData;
		    if (eq != null) {
                freq = eq.Frequency;
                db = GainValueToDB.FromEQDB(eq.Gain);
		    }
		    else {
                FilterData filter = point.Tag as FilterData;
                if (filter != null) {
                    freq = filter.Frequency;
                    db = filter is HpfFilterData ? -6 : -10;
                }
		    }
            double x = (Math.Log(freq) - Math.Log(VertFreqLines[0].value)) * ratioX + CanvasXReservedLeft;
			double y = (upLimit - db) * ratioY + CanvasYReservedTop;
            Canvas.SetTop(point, y - PointRadiu);
            Canvas.SetLeft(point, x - PointRadiu);
		}
		/// <summary>
		/// Helpers that DrawCoordinate uses to drop the previous grid.
		/// </summary>
		void RemovePath(Path path) => canvas.Children.Remove(path);
		void RemoveTextBlock(TextBlock tb) => canvas.Children.Remove(tb);
	}
}
