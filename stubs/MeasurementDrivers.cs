// Stand-in for the instrument driver interfaces (Agilent.Etms.MeasurementDrivers.Interfaces),
// which cannot be had here: the members that the project calls on a source under adjustment, a
// power sensor and a spectrum analyzer.
namespace Agilent.Etms.MeasurementDrivers.Interfaces
{
    public interface ISourceAdjustment
    {
        double ReadAbus(string node, int numAverages, double period_ms, double delay_ms);
        void WriteLatch(string latchName, string value);
        void WriteLatch(string latchName, double value);
        double ReadLatch(string latchName);
        void WriteDevice(string command);
        string ReadDevice();
    }

    public interface IPowerSensor
    {
        double MeasPower();
        double ReadPower();
        string ModelNumber { get; }
        string SensorRange { get; set; }
        double Frequency_MHz { get; set; }
    }

    public interface ISpectrumAnalyzer
    {
        int SweepNumPoints { set; }
        string MarkerFunction { set; }
        string MarkerType { get; set; }
        void TakeSweep();
        void OperationComplete();
        void MarkerToPeak();
        double MarkerRead();
        double MarkerReadXAxis();
    }
}

namespace Agilent.Etms.MeasurementDrivers.SS.Interfaces
{
    // The project imports this namespace and uses nothing from it; an assembly cannot carry an
    // empty namespace.
    internal interface ISSInterfacesNamespace
    {
    }
}
