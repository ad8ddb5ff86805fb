/// <summary>
/// Marks a type whose components are reached through the Part extensions (GetComponent&lt;T&gt;).
/// </summary>
public interface IPartInterface
{
}
