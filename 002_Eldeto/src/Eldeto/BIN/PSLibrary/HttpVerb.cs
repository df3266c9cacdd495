/*
 * Names four HTTP request methods as enum values, numbered zero to three.
 */
namespace Eldeto.BIN.PSLibrary
{
  public enum HttpVerb
  {
    GET,
    POST,
    PUT,
    DELETE
  }
}
