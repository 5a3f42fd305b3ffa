/*
 * Exposes a result property that always reads 0 and ignores any value assigned to it.
 */
namespace Ralvorix.Service.Domain
{
    public class PowershellScriptResult
    {
        public int PowershellDefinitionResult { get => 0; set { } }
    }
}
