/*
 * Stand-in for the host service's contract request: the command name and its raw payload.
 */
namespace Lenovo.VantageService.Utilities.Contract
{
    public class Request
    {
        public string Command { get; set; }
        public string Payload { get; set; }
    }
}
