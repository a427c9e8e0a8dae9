/*
 * Exposes a name for a type supplied from outside the engine.
 */
namespace Renlerio.CalcEngine.Context
{
    public interface IExternalType
    {
        string Name { get; }
    }
}
