/*
 * Base of the writers for the engine's own content types. A writer names the engine reader that
 * reads its output, and the runtime type is the one that reader reads.
 */
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Serialization.Compiler;

namespace PrireBex.ContentPipeline
{
    public abstract class EngineWriter<T, TReader> : ContentTypeWriter<T>
    {
        public override string GetRuntimeReader(TargetPlatform targetPlatform)
        {
            return typeof(TReader).AssemblyQualifiedName;
        }

        public override string GetRuntimeType(TargetPlatform targetPlatform)
        {
            // TReader derives from ContentTypeReader<runtime type>.
            return typeof(TReader).BaseType.GetGenericArguments()[0].AssemblyQualifiedName;
        }
    }
}
