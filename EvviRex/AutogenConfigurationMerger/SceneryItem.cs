/*
 * Holds one scenery area entry: title, folder, resolved path, layer and flags.
 */
namespace EvviRex.AutogenConfigurationMerger
{
    public class SceneryItem
    {
        public string Title { get; set; }
        public string Local { get; set; }
        public string Path { get; set; }
        public int Layer { get; set; }
        public bool Active { get; set; }
        public bool Required { get; set; }
    }
}
