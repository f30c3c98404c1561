/*
 * Stand-in for the host service's contract response: whether the request succeeded.
 */
namespace Lenovo.VantageService.Utilities.Contract
{
    public class Response
    {
        public bool IsSuccess { get; set; }
    }
}
