/*
 * HTTP verbs selectable as the method argument of IApiClient.Request.
 */
namespace ZaltaRo.Contracts.HTTP.Base
{
    public enum MethodEnum
    {
        Get,Post,Put,Patch,Delete
    }
}
