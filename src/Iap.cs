/// <summary>
/// Adds no members, so all of its behaviour and state come from IapBase.
/// </summary>
public class Iap : IapBase
{
}
