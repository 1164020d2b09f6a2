/*
 * Holds the IoC container and the data connection support that a documenter builder step needs,
 * both set once in the constructor.
 */
using Devart.Shell;

namespace Devart.SytaTor.Documenter
{
    public class BuilderContext
    {
        public IIocContainer Container { get; private set; }
        public IDataConnectionSupport ConnectionSupport { get; private set; }

        public BuilderContext(IIocContainer container, IDataConnectionSupport connectionSupport)
        {
            Container = container;
            ConnectionSupport = connectionSupport;
        }
    }
}
