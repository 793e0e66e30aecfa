namespace Engine
{
    /// <summary>
    /// A resource together with the graphic that shows it.
    /// </summary>
    public class GraphicAndResource : Resource
    {
        public string Graphic { get; set; }
    }
}
