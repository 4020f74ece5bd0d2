using UnityEngine;

namespace Host
{
    public static class SkillTestScene
    {
        public static void Build()
        {
        }
    }
}
