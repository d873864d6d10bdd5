using System.Collections.Generic;

namespace ParasitemiaUI
{
    public static class State
    {
        /// <summary>
        /// The program's model: the open collection and the page it starts at.
        /// </summary>
        public class Model
        {
            public List<SourceImage> sourceImages = new List<SourceImage>();
            public int currentSourcePage;
        }

        public static Model InitState => new Model();
    }
}
