/// <summary>
/// An object whose state is written to and read back from a save: as an object tree, or as the
/// JSON text of that tree.
/// </summary>
public interface ISavableObject
{
    void LoadFromObject(object value);
    void LoadFromString(string value);
    object SaveToObject();
    string SaveToString();
}
