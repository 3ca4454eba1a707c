/// <summary>
/// HTTP method of a baseConnect request: Get sends the JSON in the query string, Post in the body.
/// </summary>
public enum E_ConnectType
{
    Get = 0,
    Post = 1,
}
