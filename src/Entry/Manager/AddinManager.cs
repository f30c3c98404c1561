/*
 * The add-in's start: the host creates one AddinManager and calls HandleRequest with each request.
 * Payload commands go to a CommandHandler and change notifications to a CommandHandlerOnChange;
 * IsSuccess carries the agent's answer, and an unknown command gets a failed response.
 */
using Lenovo.VantageService.Utilities.Contract;
using System;
using System.Collections.Generic;
using ThinkSpectrumAddin.ContractHandlers.Agents;
using ThinkSpectrumAddin.Entry.Dispatcher;
using ThinkSpectrumAddinBusiness;

namespace ThinkSpectrumAddin.Entry.Manager
{
    public class AddinManager
    {
        private readonly DisplaySettingsAgent m_SettingsAgent;
        private readonly Dictionary<string, CommandHandler> m_CommandHandlers;
        private readonly Dictionary<string, CommandHandlerOnChange> m_ChangeHandlers;

        public AddinManager()
        {
            m_SettingsAgent = new DisplaySettingsAgent();
            m_CommandHandlers = new Dictionary<string, CommandHandler>
            {
                { "Get-Capability", OnGetCapability },
                { "Set-DisplaySetting", OnSetDisplaySetting },
            };
            m_ChangeHandlers = new Dictionary<string, CommandHandlerOnChange>
            {
                { "SessionLogon", OnSessionLogon },
            };
        }

        public Response HandleRequest(Request req, Action<Response> progressCallback = null)
        {
            if (m_CommandHandlers.TryGetValue(req.Command, out CommandHandler handler))
            {
                return handler(req.Payload, progressCallback);
            }
            if (m_ChangeHandlers.TryGetValue(req.Command, out CommandHandlerOnChange changeHandler))
            {
                return changeHandler(req, progressCallback);
            }
            return new Response { IsSuccess = false };
        }

        private Response OnGetCapability(string payload, Action<Response> progressCallback)
        {
            return new Response { IsSuccess = MonitorMgmtAgent.Instance.OnCapabilityCommand() };
        }

        /// <summary>
        /// The payload is name=value; one with no '=' or an empty name fails and changes nothing.
        /// </summary>
        private Response OnSetDisplaySetting(string payload, Action<Response> progressCallback)
        {
            int separator = payload == null ? -1 : payload.IndexOf('=');
            bool bRet = separator > 0
                && m_SettingsAgent.ApplySetting(payload.Substring(0, separator), payload.Substring(separator + 1))
                && MonitorMgmtAgent.Instance.OnSetCommand();
            return new Response { IsSuccess = bRet };
        }

        private Response OnSessionLogon(Request req, Action<Response> progressCallback)
        {
            return new Response { IsSuccess = MonitorMgmtAgent.Instance.OnSessionLogon() };
        }
    }
}
