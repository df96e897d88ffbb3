using System;

namespace SerializableData
{
    /// <summary>
    /// A page of the browser. No activeStoryNode means it is always a favourite.
    /// </summary>
    [Serializable]
    public class Website
    {
        public string name;
        public string websiteLocation;
        public string activeStoryNode;
        public bool revealed;
    }

    [Serializable]
    public class WebsiteContainer
    {
        public Website[] websites;
    }
}
