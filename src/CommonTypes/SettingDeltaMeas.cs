namespace Agilent.CalTest.Common.CommonTypes
{
	using Agilent.Apa.MfgTools.MfgUtils;
	
	/*! \brief Delta Meas combines the Meas and Setting objects through a delegate
	*/
	public class SettingDeltaMeas : Meas
	{		
		//! reference to the Meas object
		Meas	mMeasObj;
		//! reference to the SourceSetting object
		Setting	mSettingObj;
		//! the math operation
		SettingDeltaMeasDelegate mDeltaMeasType;
		/// <summary>
		/// Offset passed to the delegate on each measurement; changing it through SettingDelta
		/// takes effect on the next MakeMeas call.
		/// </summary>
		double mSettingDelta;

		public double SettingDelta
		{
			get
			{
				return mSettingDelta;
			}
			set
			{
				mSettingDelta = value;
			}
		}
		/// <summary>
		/// Base is built with zero delay and one average, so this measurement never waits or
		/// averages on its own; any of that belongs to the wrapped Meas or the delegate.
		/// </summary>
		public SettingDeltaMeas(string measName, Meas measObj, Setting settingObj, 
			SettingDeltaMeasDelegate deltaMeasType, double meas, double settingDelta)
			: base(measName, meas, 0, 1)
		{
			
			mMeasObj		= measObj;
			mSettingObj		= settingObj;
			mDeltaMeasType	= deltaMeasType;
			mSettingDelta	= settingDelta;
		}



		public override double MakeMeas()
		{
			// The result depends only on the delegate; MeasValue is overwritten with whatever it
			// returns.
			double meas = mDeltaMeasType.Invoke(mMeasObj, mSettingObj, mSettingDelta);
			MeasValue = meas;
			return meas;
		}


	}
}
