/// <summary>
/// A setting or record kept in InfoManagerOf&lt;T&gt;: GenKey is its key in the store.
/// </summary>
public interface IStructWithKey
{
    string GenKey();
}
