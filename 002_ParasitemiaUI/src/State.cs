using System.Collections.Generic;

namespace ParasitemiaUI
{
    public static class State
    {
        /// <summary>
        /// The program's model: the open collection and the page it starts at.
        /// </summary>
        public class mo
        {
            public List<SourceImage> sourceImages = new List<SourceImage>();
            public int currentSourcePage;
        }

        public static mo InitState => new mo();
    }
}
