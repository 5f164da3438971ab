/// <summary>
/// Lists two request methods: GET is 0 and POST is 1.
/// </summary>
public enum HttpType
{
	GET,
	POST
}
