// Stand-in for the host engine's effect drawer layer state (Yukar.Engine.EffectDrawer.NodeState),
// which can't be had here: what one layer shows at a given timing, folded from the frames up to it.

namespace Yukar.Engine.EffectDrawer
{
    public class NodeState
    {
        public byte index;
        // Shown position: the pos values in force at the timing (0, 0 before any PosDef).
        public int x, y;
        // The other values in force (null = never set so far), used by the preview to draw.
        public Yukar.Common.Resource.NSprite.ColorDef color;
        public Yukar.Common.Resource.NSprite.ScaleDef scale;
        public Yukar.Common.Resource.NSprite.RotateDef rotate;
        public Yukar.Common.Resource.NSprite.CellDef cell;
        // True once any frame up to the timing has set something on this layer.
        public bool active;

        public NodeState(Yukar.Common.Resource.NSprite inSprite, byte inIndex, int inTiming)
        {
            index = inIndex;
            // Frames are kept in rising timing order, so later frames override earlier ones.
            foreach (var frame in inSprite.timeline)
            {
                if (frame.timing > inTiming)
                {
                    break;
                }
                foreach (var node in frame.nodes)
                {
                    if (node.index != inIndex)
                    {
                        continue;
                    }
                    if (node.pos != null)
                    {
                        x = (int)node.pos.x;
                        y = (int)node.pos.y;
                        active = true;
                    }
                    if (node.color != null)
                    {
                        color = node.color;
                        active = true;
                    }
                    if (node.scale != null)
                    {
                        scale = node.scale;
                        active = true;
                    }
                    if (node.rotate != null)
                    {
                        rotate = node.rotate;
                        active = true;
                    }
                    if (node.cell != null)
                    {
                        cell = node.cell;
                        active = true;
                    }
                }
            }
        }
    }
}
