/*
 * Keeps the display settings a user applied in a plain text file, name=value a line, under the
 * local application data folder, so that an add-in started again at logon still sees them.
 * ApplySetting stores a value and applies it to the panel; an empty value removes the setting.
 * Once the monitor is started, every display change applies all stored settings again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Stubs;

namespace ThinkSpectrumAddinBusiness
{
    public class DisplaySettingsAgent
    {
        private readonly string m_FilePath;
        private volatile bool m_IsMonitorRunning;

        public DisplaySettingsAgent()
        {
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ThinkSpectrumAddin");
            Directory.CreateDirectory(folder);
            m_FilePath = Path.Combine(folder, "DisplaySettings.txt");
        }

        public bool IsPSRFeatureRequired()
        {
            return DisplayPanel.IsPSRRequired;
        }

        public bool IsAnySettingsApplied()
        {
            return ReadSettings().Count > 0;
        }

        public bool ApplySetting(string name, string value)
        {
            bool bRet = true;
            try
            {
                Dictionary<string, string> settings = ReadSettings();
                if (string.IsNullOrEmpty(value))
                {
                    settings.Remove(name);
                }
                else
                {
                    settings[name] = value;
                    DisplayPanel.Apply(name, value);
                }
                File.WriteAllLines(m_FilePath, settings.Select(setting => setting.Key + "=" + setting.Value));
            }
            catch (Exception)
            {
                bRet = false;
            }
            return bRet;
        }

        public bool IsMonitorRunning()
        {
            return m_IsMonitorRunning;
        }

        public void StartMonitor()
        {
            DisplayPanel.DisplayChanged += OnDisplayChanged;
            m_IsMonitorRunning = true;
        }

        private void OnDisplayChanged(object sender, EventArgs e)
        {
            foreach (KeyValuePair<string, string> setting in ReadSettings())
            {
                DisplayPanel.Apply(setting.Key, setting.Value);
            }
        }

        private Dictionary<string, string> ReadSettings()
        {
            Dictionary<string, string> settings = new Dictionary<string, string>();
            if (File.Exists(m_FilePath))
            {
                foreach (string line in File.ReadAllLines(m_FilePath))
                {
                    int separator = line.IndexOf('=');
                    if (separator > 0)
                    {
                        settings[line.Substring(0, separator)] = line.Substring(separator + 1);
                    }
                }
            }
            return settings;
        }
    }
}
