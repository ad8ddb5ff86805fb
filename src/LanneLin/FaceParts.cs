namespace LanneLin
{
	public enum FaceParts
	{
		Nose,
		Eyes,
		Lips,
		Eyebrows
	}
}
