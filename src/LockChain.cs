/// <summary>A chain: the block can't be linked; times destroys around it break the chain.</summary>
public class LockChain : BlockLock
{
}
