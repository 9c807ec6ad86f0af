// Stand-in for the VIDE Dialogues asset: a VIDE_Assign holds one dialogue (its lines), VD runs the
// active one line by line, and exampleUI is the asset's sample UI type. Only what the game calls.
using UnityEngine;

public class VIDE_Assign : MonoBehaviour
{
    public string alias = "";
    public string[] lines = new string[0];
}

public class exampleUI : MonoBehaviour
{
}

namespace VIDE_Data
{
    public static class VD
    {
        public class NodeData
        {
            public string[] comments;
            public int commentIndex;
            public bool isEnd;
            public string text { get { return isEnd ? "" : comments[commentIndex]; } }
        }

        public static bool isActive { get; private set; }
        public static NodeData nodeData { get; private set; }
        public static VIDE_Assign assigned { get; private set; }

        public static NodeData BeginDialogue(VIDE_Assign diagToLoad)
        {
            assigned = diagToLoad;
            nodeData = new NodeData { comments = diagToLoad.lines, isEnd = diagToLoad.lines.Length == 0 };
            isActive = true;
            return nodeData;
        }

        public static NodeData Next()
        {
            if (!isActive) return nodeData;
            nodeData.commentIndex++;
            nodeData.isEnd = nodeData.commentIndex >= nodeData.comments.Length;
            return nodeData;
        }

        public static void EndDialogue()
        {
            isActive = false;
            nodeData = null;
            assigned = null;
        }
    }
}
