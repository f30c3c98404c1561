/*
 * Signature for change handlers that receive the whole Request and an optional progress callback.
 */
using Lenovo.VantageService.Utilities.Contract;
using System;

namespace ThinkSpectrumAddin.Entry.Dispatcher
{
    public delegate Response CommandHandlerOnChange(Request req, Action<Response> progressCallback = null);
}
