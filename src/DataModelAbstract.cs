/// <summary>
/// Base of the skin data models: a model holds one table, handed in as a plain object through Set
/// (each model checks the type it accepts), read back through Get, and counted by TotalCount.
/// </summary>
public abstract class DataModelAbstract
{
    public abstract object Get();

    public abstract void Set(object _obj);

    public abstract int TotalCount();
}
