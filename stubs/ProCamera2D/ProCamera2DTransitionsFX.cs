// Stand-in for the ProCamera2D asset's transitions extension: a screen effect, so it only logs.
using UnityEngine;

namespace Com.LuisPedroFonseca.ProCamera2D
{
    public class ProCamera2DTransitionsFX : MonoBehaviour
    {
        static ProCamera2DTransitionsFX instance;

        public static ProCamera2DTransitionsFX Instance
        {
            get
            {
                if (!instance) instance = FindObjectOfType<ProCamera2DTransitionsFX>();
                return instance;
            }
        }

        public void TransitionEnter() { Debug.Log("ProCamera2DTransitionsFX: TransitionEnter"); }
        public void TransitionExit() { Debug.Log("ProCamera2DTransitionsFX: TransitionExit"); }
    }
}
