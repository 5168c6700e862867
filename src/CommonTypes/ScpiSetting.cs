namespace Agilent.CalTest.Common.CommonTypes
{
	using System;
	using System.Globalization;
	using Agilent.Apa.MfgTools.MfgUtils;
	using Agilent.Etms.MeasurementDrivers.Interfaces;
	
	/*! \brief ScpiSetting allows the adjustment 
	 *  of settings that are one scpi command. 
	 */

	public class ScpiSetting : Setting
	{		
		//! Terminator Type (SCPITERMINATORTYPE_NONE | SCPITERMINATORTYPE_HZ | SCPITERMINATORTYPE_DBM | SCPITERMINATORTYPE_DB | SCPITERMINATORTYPE_PS)
		protected ScpiTerminatorTypeEnum m_scpiTerminatorType;
        //! An ISourceAdjustment object
		protected ISourceAdjustment	mInstrument;
		// String that will query the instrument for the setting value.
		protected string m_settingQueryName;


		//! scpi terminator type scpi commands are named based on the 
		//! units appended to their screen label so we use an enumerated 
		//! type to denote the units to be appended to the supplied scpi
		//! command
		public enum ScpiTerminatorTypeEnum
		{
			//! scpi command requires no terminator
			SCPITERMINATORTYPE_NONE,
			//! scpi command requires hz terminator
			SCPITERMINATORTYPE_HZ,
			//! scpi command requires dbm terminator
			SCPITERMINATORTYPE_DBM,
			//! scpi command requires db terminator
			SCPITERMINATORTYPE_DB,
			//! scpi command require ps terminator
			SCPITERMINATORTYPE_PS
		};	

		#region METHODS
		//! ScpiSetting constuctor
		public ScpiSetting(ISourceAdjustment instrument, string settingName, string settingQueryName, double setting, double settingLowerLimit, 
			double settingUpperLimit, double settingResolution, ScpiTerminatorTypeEnum scpiTerminatorType) 
			: base(settingName, setting, settingLowerLimit, settingUpperLimit, settingResolution)
		{	
			m_scpiTerminatorType = scpiTerminatorType;
			mInstrument = instrument;
			m_settingQueryName = settingQueryName;
		}

		//! ScpiSetting copy constructor (not a deep copy)
		public ScpiSetting(ScpiSetting origScpiSetting)
			:base(origScpiSetting.SettingName, origScpiSetting.SettingValue, origScpiSetting.SettingLowerLimit, origScpiSetting.SettingUpperLimit, origScpiSetting.SettingResolution)
		{
			mInstrument = origScpiSetting.mInstrument;
			m_scpiTerminatorType = origScpiSetting.m_scpiTerminatorType;
			m_settingQueryName = origScpiSetting.m_settingQueryName;
		}

		//! implementation of the setting abstract base class  
		public override void ApplySetting(double setting)
		{
			double clippedSetting = 0;		//setting clipped to settingLowerLimit, settingUpperLimit
			string scpiSetting = "";
				
			// The value is clipped to the limits first, then rounded to the resolution.
			clippedSetting = MiscUtils.clip(setting, SettingLowerLimit, SettingUpperLimit);
			clippedSetting = MiscUtils.applyResolution(clippedSetting, SettingResolution);

			switch (getScpiTerminatorType())
			{
				case ScpiTerminatorTypeEnum.SCPITERMINATORTYPE_NONE:
					// InvariantCulture keeps "." as the decimal separator in the command whatever
					// the station's locale.
					scpiSetting = SettingName + " " + clippedSetting.ToString(System.Globalization.CultureInfo.InvariantCulture);
					break;
				case ScpiTerminatorTypeEnum.SCPITERMINATORTYPE_HZ:
					scpiSetting = SettingName + " " + clippedSetting.ToString(System.Globalization.CultureInfo.InvariantCulture) + " HZ";
					break;
				case ScpiTerminatorTypeEnum.SCPITERMINATORTYPE_DBM:
					scpiSetting = SettingName + " " + clippedSetting.ToString(System.Globalization.CultureInfo.InvariantCulture) + " DBM";
					break;
				case ScpiTerminatorTypeEnum.SCPITERMINATORTYPE_DB:
					scpiSetting = SettingName + " " + clippedSetting.ToString(System.Globalization.CultureInfo.InvariantCulture) + " DB";
					break;
				case ScpiTerminatorTypeEnum.SCPITERMINATORTYPE_PS:
					scpiSetting = SettingName + " " + clippedSetting.ToString(System.Globalization.CultureInfo.InvariantCulture) + " PS";
					break;
				default:
					// With an unknown terminator an empty command is still written, and
					// SettingValue is still updated.
					LoggingUtils.logErrorMessage("Scpi_Setting.cs", " Invalid Terminator Type");
					break;
			}	
				
			mInstrument.WriteDevice(scpiSetting);
			SettingValue = clippedSetting;
		}

		//! Read the setting value from the instrument.
		//! @return The value of the setting
		public override double ReadSetting()
		{
			double clippedSetting = 0;
			string queryReturnString = "";
			mInstrument.WriteDevice(m_settingQueryName);
			queryReturnString = mInstrument.ReadDevice();
			// The reply must be a number in invariant format; otherwise Convert throws, and
			// SettingValue is left unchanged.
			clippedSetting = Convert.ToDouble(queryReturnString, CultureInfo.InvariantCulture);
			clippedSetting = MiscUtils.clip(clippedSetting, SettingLowerLimit, SettingUpperLimit);
			clippedSetting = MiscUtils.applyResolution(clippedSetting, SettingResolution);
			SettingValue = clippedSetting;
			return clippedSetting;
		}

		//! get the scpi terminator type of the setting
		private ScpiTerminatorTypeEnum getScpiTerminatorType()
		{
			return m_scpiTerminatorType;
		}

		//! set the scpi terminator type of the setting
		private void setScpiTerminatorType(ScpiTerminatorTypeEnum scpiTerminatorType)
		{
			m_scpiTerminatorType = scpiTerminatorType;
		}

		#endregion
	}
}
