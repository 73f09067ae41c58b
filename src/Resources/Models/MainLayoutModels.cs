/*
 * A numbered item with a title and description text.
 */
namespace Tracking.Resources.Models
{
    public class MainLayoutModels
    {
        public int ID { get; set; }
        public string Title { get; set; }
        public string desc { get; set; }
    }

}
