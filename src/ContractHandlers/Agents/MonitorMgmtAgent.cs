/*
 * Decides whether the add-in must stay alive, and keeps the display monitor running while it must.
 * The shared instance builds a DisplaySettingsAgent once and caches its feature check.
 * IsKeepRunning is true when that cached check passed or any setting is applied. On capability
 * queries and logons, a true answer requests keep-alive and starts the monitor on a background
 * task if it is not already running. Set commands request keep-alive on a true answer too; set
 * commands and logons that get a false answer cancel it instead. Every keep-alive change goes
 * through LifeCycleMgmtAgent, and its flag is compared first.
 */
using System;
using System.Threading.Tasks;
using ThinkSpectrumAddin.Entry.Manager;
using ThinkSpectrumAddinBusiness;

namespace ThinkSpectrumAddin.ContractHandlers.Agents
{
    public class MonitorMgmtAgent
    {
        private static volatile MonitorMgmtAgent instance;
        private static readonly object SyncRoot;
        private DisplaySettingsAgent m_SettingsAgent;
        private bool m_IsPSRFeatureRequired;
        private static readonly object capabilityLock;
        
        /// <summary>
        /// Both lock objects exist before any Instance access or capability command can use them.
        /// </summary>
        static MonitorMgmtAgent()
        {
            try
            {
                SyncRoot = new object();
                capabilityLock = new object();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Only Initialize assigns the backing field, so the value is fixed for the life of the
        /// instance.
        /// </summary>
        private bool IsPSRFeatureRequiredMachine { get => m_IsPSRFeatureRequired; set => m_IsPSRFeatureRequired = value; }

        public bool OnCapabilityCommand()
        {
            bool bRet = true; 
            try
            {
                // Makes the keep-running check and the keep-alive request one step at a time
                // across concurrent capability queries; the monitor start later runs on a pool
                // thread outside this lock.
                lock (capabilityLock)
                {
                    if(IsKeepRunning())
                    {
                        RequestToKeepAlive();
                        // The command returns without waiting for the monitor to start, and
                        // exceptions thrown inside the task never reach this method's catch.
                        Task.Factory.StartNew(() =>
                        {
                            if (!m_SettingsAgent.IsMonitorRunning())
                            {
                                m_SettingsAgent.StartMonitor();
                            }
                        });
                    }             
                }
            }
            catch (Exception)
            {
                bRet = false;
            }
            return bRet;
        }

        public bool OnSetCommand()
        {
            bool bRet = true;
            try
            {
                // The same check as the other commands, so removing the last setting keeps the
                // add-in alive on a machine that requires the feature.
                if (IsKeepRunning())
                {
                    RequestToKeepAlive();
                }
                else
                {
                    RequestToCancelAlive();
                }
            }
            catch (Exception)
            {
                bRet = false;
            }
            return bRet;
        }

        public bool OnSessionLogon()
        {
            bool bRet = true;
            try
            {
                // Unlike OnCapabilityCommand, this path takes no lock, and it also cancels
                // keep-alive when nothing requires running.
                if (IsKeepRunning())
                {
                    RequestToKeepAlive();
                    Task.Factory.StartNew(() =>
                    {
                        if (!m_SettingsAgent.IsMonitorRunning())
                        {
                            m_SettingsAgent.StartMonitor();
                        }
                    });
                }
                else
                {
                    RequestToCancelAlive();
                }
            }
            catch (Exception)
            {
                bRet = false;
            }
            return bRet;
        }

        private bool IsKeepRunning()
        {
            bool bRet = false;
            try
            {
                // Checked first, so a required feature keeps the add-in alive even when the
                // settings agent is null or reports nothing applied.
                if (IsPSRFeatureRequiredMachine)
                {
                    return true;
                }

                // Null when constructing DisplaySettingsAgent threw in Initialize; that case
                // counts as nothing to keep alive.
                if(m_SettingsAgent == null)
                {
                    return false;
                }
                if (m_SettingsAgent.IsAnySettingsApplied())
                {
                    return true;
                }
            }
            catch (Exception)
            {
                bRet = false;
            }

            return bRet;
        }

        private void RequestToKeepAlive()
        {
            // The flag changes only after a successful host call, so a request that failed is
            // tried again on the next event, while one that succeeded is not repeated.
            if (!LifeCycleMgmtAgent.Instance.IsRequestedToKeepAlive)
            {
                LifeCycleMgmtAgent.Instance.RequestKeepAlive();
            }
        }

        private void RequestToCancelAlive()
        {
            if (LifeCycleMgmtAgent.Instance.IsRequestedToKeepAlive)
            {
                LifeCycleMgmtAgent.Instance.CancelKeepAlive();
            }
        }

        /// <summary>
        /// Exceptions from creating the settings agent or from its feature check are swallowed
        /// here, so the instance is still published with whatever was assigned.
        /// </summary>
        private bool Initialize()
        {
            bool bRet = true;
            try
            {
                m_SettingsAgent = new DisplaySettingsAgent();
                if (m_SettingsAgent != null)
                {
                    m_IsPSRFeatureRequired = m_SettingsAgent.IsPSRFeatureRequired();
                }
            }
            catch (Exception)
            {
                bRet = false;
            }
            return bRet;
        }
        
        public static MonitorMgmtAgent Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (SyncRoot)
                    {
                        if (instance == null)
                        {
                            try
                            {
                                // The field is assigned only after Initialize, so no thread sees
                                // a half-built agent; if either step throws, the next access
                                // tries again.
                                MonitorMgmtAgent agent = new MonitorMgmtAgent();
                                agent.Initialize();
                                instance = agent;
                            }
                            catch (Exception)
                            {
                                instance = null;
                            }
                        }
                    }
                }
                return instance;
            }
        }
    }
}
