// Stand-ins for the services that the calibration-test host hands a module (configuration, logging,
// status and sequence), which cannot be had here: the host program is not rebuilt. Each keeps its
// state in plain fields that the example and the tests set and read.
using System;
using System.Collections.Generic;
using System.IO;

namespace Agilent.CalTest.ModuleCommon
{
    /// <summary>Configuration flags by name, and the working directory.</summary>
    public class StandInConfigurationService : IConfigurationService
    {
        public Dictionary<string, string> Flags = new Dictionary<string, string>();
        public string Directory = Environment.CurrentDirectory;

        public string GetFlag(string flagName)
        {
            string value;
            return Flags.TryGetValue(flagName, out value) ? value : null;
        }

        public IEnumerable<string> FlagNames { get { return Flags.Keys; } }
        public string WorkingDirectory { get { return Directory; } }
    }

    /// <summary>Writes each line to the console and keeps it.</summary>
    public class StandInLoggingService : ILoggingService
    {
        public List<string> Lines = new List<string>();

        public void WriteLog(string text)
        {
            Lines.Add(text);
            Console.Write(text);
        }
    }

    /// <summary>
    /// Keeps each operation's records as text that names its status, and raises ResultPublished
    /// with the operation's number for each one.
    /// </summary>
    public class StandInStatusService : IStatusService
    {
        public Dictionary<int, List<string>> Records = new Dictionary<int, List<string>>();

        public event ResultPublishedDelegate ResultPublished;

        public List<string> GetRecord(int operationID)
        {
            if (!Records.ContainsKey(operationID))
                Records[operationID] = new List<string>();
            return Records[operationID];
        }

        public void UpdateConditionStatus(object module, string condition, double datum, double upperLimit, double lowerLimit, CalTestStatusEnum status)
        {
            Record(module, String.Format("{0}  Datum: {1}  Limits: {2} to {3}  {4}", condition.Trim(), datum, lowerLimit, upperLimit, status));
        }

        public void UpdateCalTestStatus(object module, CalTestStatusEnum status)
        {
            Record(module, String.Format("Operation status: {0}", status));
        }

        private void Record(object module, string record)
        {
            int operationID = ((CalTestAlgorithmAttribute)Attribute.GetCustomAttribute(module.GetType(), typeof(CalTestAlgorithmAttribute))).OperationNumber;
            GetRecord(operationID).Add(record);
            if (ResultPublished != null)
                ResultPublished(operationID, record);
        }
    }

    /// <summary>
    /// The running sequence: its abort request, the last percent complete, the modules handed to
    /// CheckOnFail and CheckOnError, and popups shown on the console and answered from Input.
    /// </summary>
    public class StandInSequenceService : ISequenceService
    {
        public TextReader Input = Console.In;
        public List<string> Popups = new List<string>();
        public List<object> FailChecks = new List<object>();
        public List<Exception> ErrorChecks = new List<Exception>();
        public short PercentComplete;

        public bool AbortRequested { get; set; }

        public void CheckOnFail(object caller)
        {
            FailChecks.Add(caller);
        }

        public void CheckOnError(object caller, Exception error)
        {
            ErrorChecks.Add(error);
        }

        /// <summary>The number typed on Input; 1 when the input has ended.</summary>
        public int PopupDialogBox(string text, string button1, string button2, string button3, string button4, string button5)
        {
            Popups.Add(text);
            Console.WriteLine(text);
            string[] buttons = { button1, button2, button3, button4, button5 };
            for (int i = 0; i < buttons.Length; i++)
            {
                if (!String.IsNullOrEmpty(buttons[i]))
                    Console.WriteLine("  {0} {1}", i + 1, buttons[i]);
            }
            int choice = 1;
            string line;
            do
            {
                Console.Write("Choice: ");
                line = Input.ReadLine();
            } while (line != null && !int.TryParse(line.Trim(), out choice));
            return line == null ? 1 : choice;
        }

        public void SetPercentComplete(object sender, short percent)
        {
            PercentComplete = percent;
        }
    }
}
