/*
 * Overall progress made of weighted blocks: Value = sum(weight * blockProgress) / sum(weight),
 * each block progress clamped to 0..1. Unknown block ids are ignored.
 */
using System.Collections.Generic;

namespace SolroRel.Core
{
    public class Progress
    {
        public class Block
        {
            public Block(int id, int weight)
            {
                Id = id;
                Weight = weight;
            }

            public int Id { get; private set; }
            public int Weight { get; private set; }
            public float Value { get; set; }
        }

        private List<Block> _blocks = new List<Block>();

        public void AddBlocks(params Block[] blocks)
        {
            _blocks.AddRange(blocks);
        }

        public void UpdateBlockProgress(int id, float progress)
        {
            var block = _blocks.Find(b => b.Id == id);
            if (block != null)
                block.Value = progress < 0f ? 0f : (progress > 1f ? 1f : progress);
        }

        public void FinishBlock(int id)
        {
            UpdateBlockProgress(id, 1f);
        }

        /// <summary>
        /// 总进度0~1
        /// </summary>
        public float Value
        {
            get
            {
                float total = 0f, done = 0f;
                foreach (var block in _blocks)
                {
                    total += block.Weight;
                    done += block.Weight * block.Value;
                }
                return total > 0f ? done / total : 0f;
            }
        }
    }
}
