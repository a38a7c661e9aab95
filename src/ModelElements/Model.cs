/*
 * A parsed model: its name and root system, both filled by the analyzer.
 */
namespace SimulinkWebVisu.ModelElements
{
    public class Model
    {
        // Public Properties
        public string ModelName { get; set; }
        public SystemElement SystemElement { get; set; }

        public Model() { }
    }
}
