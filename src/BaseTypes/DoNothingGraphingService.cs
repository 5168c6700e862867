/*
 * Implements the graph-host, graph and curve property interfaces and the grapher interface as one
 * object whose graph operations do nothing, so code that needs an IGrapher can run without
 * producing any graph output. The three Get...Properties methods all return this same instance, so
 * a value written through one view is read back through the others. Most property setters discard
 * the value, and their getters return fixed defaults. A few properties keep their value in private
 * fields and read it back unchanged. Creating, plotting, adding points, saving and closing all
 * return without touching any state.
 */
using System;
using System.Drawing;
using Agilent.Gondor.Base;

namespace Agilent.CalTest.Common.BaseTypes
{
    /// <summary>
    /// Because one object implements all four interfaces, callers may pass it as the graph and
    /// curve properties to its own methods. Those arguments are never dereferenced, so null
    /// arguments are accepted too.
    /// </summary>
    public class DoNothingGraphingService :
        IGrapher, IXYCurveProperties, IGraphHostProperites, IXYGraphProperties
    {

        #region IGraphHostProperties implementation

        /// <summary>
        /// Close/dispose a graph host.  Actually, with this implementation (which is mostly a dummy) there's no real
        /// graph host to close.
        /// </summary>
        /// <param name="graphHostName">Name of the graph host to close.  With this dummy implementation,
        /// this argument doesn't matter.</param>
        public void CloseGraphHoster(string graphHostName)
        {
            // do nothing...
        }

        #endregion

        #region IGrapher implementation

        /// <summary>
        /// None of the four AddPointToCurve overloads records the point, so nothing accumulates and
        /// XData and YData keep returning their fixed single-zero arrays.
        /// </summary>
        public void AddPointToCurve(IXYGraphProperties graphProperties, IXYCurveProperties curveProperties, double xData, double yData)
        {
            // do nothing...
        }

        public void AddPointToCurve(IXYGraphProperties graphProperties, IXYCurveProperties curveProperties, double xData, double yData, bool yDataLimitViolation)
        {
            // do nothing...
        }

        /// <summary>
        /// The suppressGraphUpdate flag has no effect here, since no graph is ever drawn or
        /// refreshed.
        /// </summary>
        public void AddPointToCurve(IXYGraphProperties graphProperties, IXYCurveProperties curveProperties, bool suppressGraphUpdate, double xData, double yData)
        {
            // do nothing...
        }

        public void AddPointToCurve(IXYGraphProperties graphProperties, IXYCurveProperties curveProperties, bool suppressGraphUpdate, double xData, double yData, bool yDataLimitViolation)
        {
            // do nothing...
        }

        public void CloseAllGraphs()
        {
            // do nothing...
        }

        public void CloseGraph(IXYGraphProperties graphProperties)
        {
            // do nothing...
        }

        /// <summary>
        /// No record of the graph is kept, so a later CloseGraph or SaveGraphToFile for the same
        /// properties finds nothing to act on and also returns quietly.
        /// </summary>
        public void CreateGraph(IXYGraphProperties graphProperties)
        {
            // do nothing...
        }

        /// <summary>
        /// Returning this makes the curve, host and graph property objects one and the same. For
        /// example, setting Note through the host view changes what Note returns through the graph
        /// view.
        /// </summary>
        public IXYCurveProperties GetCurveProperties()
        {
            return this;
        }

        public IGraphHostProperites GetGraphHostProperties()
        {
            return this;
        }

        public IXYGraphProperties GetGraphProperties()
        {
            return this;
        }

        public void PlotCurveOnGraph(IXYGraphProperties graphProperties, IXYCurveProperties curveProperties)
        {
            // do nothing...
        }

        /// <summary>
        /// No file is written and nothing is logged, so the AddHyperlinkToLog flag makes no
        /// difference.
        /// </summary>
        public void SaveAllGraphsToFiles(bool AddHyperlinkToLog)
        {
            // do nothing...
        }

        public void SaveGraphToFile(IXYGraphProperties graphProperties, bool AddHyperlinkToLog)
        {
            // do nothing...
        }

        /// <summary>
        /// The passed host properties are not copied or stored, and GetGraphHostProperties keeps
        /// returning this instance with its own defaults.
        /// </summary>
        public void SetGraphHostProperties(IGraphHostProperites graphHostProperties)
        {
            // do nothing...
        }

        #endregion

        #region IGraphHostProperites

        /// <summary>
        /// The layout always reports one column and one row, that is, a single graph per page.
        /// Assigning another count is ignored, and the getter still returns 1.
        /// </summary>
        public int GraphColumnsPerPage
        {
            get
            {
                return 1;
            }
            set { }
        }

        public int GraphRowsPerPage
        {
            get
            {
                return 1;
            }
            set { }
        }

        public bool AddTimestampFileNameSuffix
        {
            get
            {
                return false;
            }
            set { }
        }

        /// <summary>
        /// Fixed defaults such as a log-log axis, a static graph type and the bitmap image format
        /// are reported to every reader, whatever was assigned before.
        /// </summary>
        public AxisType AxisType
        {
            get
            {
                return AxisType.LogLog;
            }
            set { }
        }

        public string FileName
        {
            get
            {
                return "";
            }
            set { }
        }

        public string FolderPath
        {
            get
            {
                return "";
            }
            set { }
        }

        public GraphType GraphType
        {
            get
            {
                return GraphType.StaticGraph;
            }
            set { }
        }

        public System.Drawing.Imaging.ImageFormat ImageFileFormat
        {
            get
            {
                return System.Drawing.Imaging.ImageFormat.Bmp;
            }
            set { }
        }

        public LedgendPosition LedgendPosition
        {
            get
            {
                return LedgendPosition.TopRight;
            }
            set { }
        }

        public string Name
        {
            get
            {
                return "";
            }
            set { }
        }

        public string Title
        {
            get
            {
                return "";
            }
            set { }
        }

        public string XAxisLabel
        {
            get
            {
                return "";
            }
            set { }
        }

        /// <summary>
        /// Axis limits read back as 0 with autoscale off. A caller computing the span as XAxisMax
        /// minus XAxisMin therefore gets 0, so any division by that span needs its own guard.
        /// </summary>
        public double XAxisMax
        {
            get
            {
                return 0;
            }
            set { }
        }

        public bool XAxisMaxAutoScale
        {
            get
            {
                return false;
            }
            set { }
        }

        public double XAxisMin
        {
            get
            {
                return 0;
            }
            set { }
        }

        public bool XAxisMinAutoScale
        {
            get
            {
                return false;
            }
            set { }
        }

        public string YAxisLabel
        {
            get
            {
                return "";
            }
            set { }
        }

        public double YAxisMax
        {
            get
            {
                return 0;
            }
            set { }
        }

        public bool YAxisMaxAutoScale
        {
            get
            {
                return false;
            }
            set { }
        }

        public double YAxisMin
        {
            get
            {
                return 0;
            }
            set { }
        }

        public bool YAxisMinAutoScale
        {
            get
            {
                return false;
            }
            set { }
        }

        /// <summary>
        /// Unlike the fixed-value properties above, these fields let Note and Subtitle round-trip:
        /// a string assigned to Note comes back from the next read. Both start as null until
        /// assigned.
        /// </summary>
        private string mNote, mSubtitle;

        public string Note
        {
            get { return mNote; }
            set { mNote = value; }
        }

        public string Subtitle
        {
            get { return mSubtitle; }
            set { mSubtitle = value; }
        }

        /// <summary>
        /// Starts null, and GraphStatus returns whatever was last assigned.
        /// </summary>
        private string mGraphStatus;

        public string GraphStatus
        {
            get { return mGraphStatus; }
            set { mGraphStatus = value; }
        }

        private string mEnvConditions;

        public string EnvConditions
        {
            get { return mEnvConditions; }
            set { mEnvConditions = value; }
        }

        private bool mGraphStatusVisible;

        public bool GraphStatusVisible
        {
            get { return mGraphStatusVisible; }
            set { mGraphStatusVisible = value; }
        }

        private bool mCurveColorAutoMode = false;

        public bool CurveColorAutoMode
        {
            get { return mCurveColorAutoMode; }
            set { mCurveColorAutoMode = false; }
        }


        /// <summary>
        /// SymbolTypeAutoMode keeps the assigned value, starting from false.
        /// </summary>
        private bool mSymbolTypeAutoMode = false;

        public bool SymbolTypeAutoMode
        {
            get { return mSymbolTypeAutoMode; }
            set { mSymbolTypeAutoMode = value; }
        }

        /// <summary>
        /// FirstAutoColor and FirstAutoSymbol always read Brick and Circle, whatever is assigned.
        /// </summary>
        public CurveColor FirstAutoColor
        {
            get
            {
                return CurveColor.Brick;
            }
            set { }
        }

        public SymbolType FirstAutoSymbol
        {
            get
            {
                return SymbolType.Circle;
            }
            set { }
        }

        #endregion

        #region IXYCurveProperties

        /// <summary>
        /// Curve appearance is fixed at black, with no visible line and no symbol, and assignments
        /// to these properties are dropped.
        /// </summary>
        public System.Drawing.Color Color
        {
            get
            {
                return Color.Black;
            }
            set { }
        }

        public bool IsLineVisible
        {
            get
            {
                return false;
            }
            set { }
        }

        public string Label
        {
            get
            {
                return "";
            }
            set { }
        }

        public SymbolType SymbolType
        {
            get
            {
                return SymbolType.None;
            }
            set { }
        }

        public double[] XData
        {
            get
            {
                // A new one-element array holding 0 is built on each read. Writing into the
                // returned array therefore changes nothing, and two reads give two different array
                // objects.
                double[] x = { 0 };
                return x;
            }
            set { }
        }

        public double[] YData
        {
            get
            {
                double[] y = { 0 };
                return y;
            }
            set { }
        }

        /// <summary>
        /// The limit-violation colour starts as red and, unlike Color, keeps any assigned value.
        /// </summary>
        private Color mYDataLimitViolationColor = Color.Red;

        public Color YDataLimitViolationColor
        {
            get { return mYDataLimitViolationColor; }
            set { mYDataLimitViolationColor = value; }
        }

        /// <summary>
        /// Starts null, so a caller that indexes YDataLimitViolations before assigning it gets a
        /// NullReferenceException.
        /// </summary>
        private bool[] mYDataLimitViolations = null;

        public bool[] YDataLimitViolations
        {
            get { return mYDataLimitViolations; }
            set { mYDataLimitViolations = value; }
        }

        #endregion

        #region IXYGraphProperties

        /// <summary>
        /// Graph-level options report no line type, no saving, no dynamic property update and a
        /// hidden legend.
        /// </summary>
        public LineType LineType
        {
            get
            {
                return LineType.None;
            }
            set { }
        }

        public string SaveGraphByName
        {
            get
            {
                return "";
            }
            set { }
        }

        public bool SaveGraph
        {
            get
            {
                return false;
            }
            set { }
        }

        public bool DynamicGraphPropertyUpdate
        {
            get
            {
                return false;
            }
            set { }
        }

        public bool LegendVisible
        {
            get
            {
                return false;
            }
            set { }
        }

        public DateTime GraphDateTimeStamp
        {
            get
            {
                // The clock is read on every access, so two reads can differ, and an assigned
                // stamp is not kept.
                return DateTime.Now;
            }
            set { }
        }

        #endregion

    }

}
