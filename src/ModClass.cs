/// <summary>
/// The skill modifier of a UserAttack; each copied UserAttack gets its own copy.
/// </summary>
[System.Serializable]
public class ModClass
{
    public ModClass()
    {
    }

    public ModClass(ModClass template)
    {
    }
}
