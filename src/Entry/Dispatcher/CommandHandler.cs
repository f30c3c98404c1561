/*
 * Signature for handlers that take a raw string payload and an optional progress callback.
 */
using Lenovo.VantageService.Utilities.Contract;
using System;

namespace ThinkSpectrumAddin.Entry.Dispatcher
{
    public delegate Response CommandHandler(string payload, Action<Response> progressCallback = null);
}
