/*
 * Serves as the base for results adapters that keep the status service given to the constructor,
 * which subclasses can reach. It also holds a measurement module reference that starts null and is
 * set through the Module property.
 */
using Agilent.TMDeveloper.ComponentModel.Services.Runtime;
using Agilent.TMDeveloper.ComponentModel.Services;
using Agilent.TMDeveloper.ComponentModel;
using Agilent.CalTest.ModuleCommon;
using Agilent.TMFramework.ComponentModel;

namespace Agilent.CalTest.Common.Services
{
    public abstract class TmrResultsAdapter : ResultsAdapter
    {

        protected Agilent.CalTest.ModuleCommon.IStatusService mStatus;
        private Agilent.CalTest.Common.BaseTypes.TmrMeasurementModule mModule;

        public TmrResultsAdapter(Agilent.CalTest.ModuleCommon.IStatusService status)
        {
            mStatus = status;
        }

        public Agilent.CalTest.Common.BaseTypes.TmrMeasurementModule Module
        {
            get { return mModule; }
            set { mModule = value; }
        }
    }
}
