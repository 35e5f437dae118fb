/*
 * Carries a web service reply: a status code (0 until set), an error message and a typed payload.
 */
namespace PubgCompanion.Core.Model.Data
{
  public class WebServiceResponseData<TData> where TData : class, new()
  {
    public int StatusCode { get; set; } = 0;
    public string ErrorMessage { get; set; }
    public TData Data { get; set; }
  }
}
