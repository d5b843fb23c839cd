using UnityEngine;

#if REWIRED
namespace Rewired
#else
namespace Galnefen
#endif
{
    public class RewiredAction : PropertyAttribute
    {
        public string rewiredConstsNamespace { get; private set; }
        
        public RewiredAction(string rewiredConstsNamespace)
        {
            this.rewiredConstsNamespace = rewiredConstsNamespace;
        }
    }
}
