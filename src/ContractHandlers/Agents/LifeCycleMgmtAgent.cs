/*
 * Tracks, through one shared instance, whether the add-in has asked its host environment to stay
 * alive. RequestKeepAlive and CancelKeepAlive forward to AddinEnvironment and update the flag only
 * when that call returns without throwing. Both report failure as false instead of throwing.
 */
using Lenovo.VantageService.Utilities.Addin;
using System;
using ThinkSpectrumAddin.Entry.Manager;
using ThinkSpectrumAddinBusiness;

namespace ThinkSpectrumAddin.ContractHandlers.Agents
{
    public class LifeCycleMgmtAgent
    {
        private static readonly object SyncRoot = new object();
        private static volatile LifeCycleMgmtAgent instance;
        private bool m_bIsRequested = false;
        public bool IsRequestedToKeepAlive { get => m_bIsRequested; private set => m_bIsRequested = value; }
        
        public bool RequestKeepAlive()
        {
            bool bRet = true;
            try
            {
                AddinEnvironment.RequestKeepAlive();
                // Set after the host call, so an exception leaves the flag at its previous value.
                IsRequestedToKeepAlive = true;
            }
            catch (Exception)
            {
                bRet = false;
            }
            return bRet;
        }

        public bool CancelKeepAlive()
        {
            bool bRet = true;
            try
            {
                AddinEnvironment.CancelKeepAlive();
                IsRequestedToKeepAlive = false;
            }
            catch (Exception)
            {
                bRet = false;
            }
            return bRet;
        }

        public static LifeCycleMgmtAgent Instance
        {
            get
            {
                // The volatile field lets later reads skip the lock; the second check inside stops
                // two racing threads from both creating an instance.
                if (instance == null)
                {
                    lock (SyncRoot)
                    {
                        if (instance == null)
                        {
                            try
                            {
                                instance = new LifeCycleMgmtAgent();
                            }
                            catch (Exception)
                            {
                                // If construction throws, the getter returns null and the next
                                // access tries again.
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
