namespace Protocol
{
	public enum RequestError
	{
		NotAuthorized,
		ErrorExternalServices,
		ItemAlreadyBought,
		IllegalArgument
	}
}
