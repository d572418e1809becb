using System.Collections.Generic;
using Melvator.Types;
using UnityEngine;

namespace Melvator.UnityUtils
{
    /// <summary>
    /// Shares the materials of the farm's many alike objects (decorations, fruit trees, obstacles) so that they draw in
    /// batches: one pack of materials per key (texture and shader, or model). The originals and the translucent copy
    /// of edit mode are shared; a tinted object (pressed, not landable) gets a color material of its own, as does every
    /// renderer marked with BatchedObjectOption. Packs that only the objects of a friend's farm used are dropped by
    /// RemoveMaterialPackList.
    /// </summary>
    public class BatchObjectManager
    {
        private static BatchObjectManager instance;

        private readonly Dictionary<string, MaterialPack> packs = new Dictionary<string, MaterialPack>();
        private readonly Dictionary<Renderer, Material> colorMaterials = new Dictionary<Renderer, Material>();
        private readonly Dictionary<Renderer, Material> ownMaterials = new Dictionary<Renderer, Material>();

        public static BatchObjectManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new BatchObjectManager();
                }
                return instance;
            }
        }

        /// <summary>
        /// The facility types whose objects share their materials (BatchedColorObject).
        /// </summary>
        public bool IsDynamicBatchType(FacilityType type)
        {
            return type == FacilityType.Deco || type == FacilityType.FruitTree || type == FacilityType.FruitBush || type == FacilityType.Obstacle;
        }

        /// <summary>
        /// Gives the renderer the material of the kind asked for from the pack of key; the pack is made from the
        /// renderer's own material the first time. Answers false when the renderer can't take part.
        /// </summary>
        public bool SetSharedMaterial(string key, Renderer renderer, FacilityType type, MaterialType materialType, bool isReuseObject, BatchedObjectOption option)
        {
            if (renderer == null || string.IsNullOrEmpty(key) || !this.IsDynamicBatchType(type))
            {
                return false;
            }

            MaterialPack pack;
            if (!this.packs.TryGetValue(key, out pack))
            {
                if (renderer.sharedMaterial == null)
                {
                    return false;
                }
                pack = new MaterialPack(renderer.sharedMaterial);
                this.packs.Add(key, pack);
            }
            pack.IsKept |= isReuseObject;

            Material material;
            switch (materialType)
            {
                case MaterialType.Original:
                    material = option != null ? GetOwn(this.ownMaterials, renderer, pack.Original) : pack.Original;
                    break;
                case MaterialType.Color:
                    material = GetOwn(this.colorMaterials, renderer, pack.Original);
                    break;
                case MaterialType.Translucence:
                    if (option != null)
                    {
                        material = GetOwn(this.colorMaterials, renderer, pack.Original);
                    }
                    else
                    {
                        if (pack.Translucence == null)
                        {
                            pack.Translucence = new Material(pack.Original);
                        }
                        material = pack.Translucence;
                    }
                    break;
                default:
                    return false;
            }

            renderer.sharedMaterial = material;
            return true;
        }

        /// <summary>
        /// Drops the packs that no reused object of the player's farm has taken (those of a friend's farm just left) and
        /// the own materials of renderers that are gone.
        /// </summary>
        public void RemoveMaterialPackList()
        {
            List<string> dropped = new List<string>();
            foreach (KeyValuePair<string, MaterialPack> pair in this.packs)
            {
                if (!pair.Value.IsKept)
                {
                    dropped.Add(pair.Key);
                }
            }

            foreach (string key in dropped)
            {
                MaterialPack pack = this.packs[key];
                if (pack.Translucence != null)
                {
                    Object.Destroy(pack.Translucence);
                }
                this.packs.Remove(key);
            }

            RemoveGone(this.colorMaterials);
            RemoveGone(this.ownMaterials);
        }

        private static Material GetOwn(Dictionary<Renderer, Material> materials, Renderer renderer, Material original)
        {
            Material material;
            if (!materials.TryGetValue(renderer, out material) || material == null)
            {
                material = new Material(original);
                materials[renderer] = material;
            }
            return material;
        }

        private static void RemoveGone(Dictionary<Renderer, Material> materials)
        {
            List<Renderer> gone = new List<Renderer>();
            foreach (KeyValuePair<Renderer, Material> pair in materials)
            {
                if (pair.Key == null)
                {
                    gone.Add(pair.Key);
                }
            }

            foreach (Renderer renderer in gone)
            {
                Material material = materials[renderer];
                if (material != null)
                {
                    Object.Destroy(material);
                }
                materials.Remove(renderer);
            }
        }

        /// <summary>
        /// The shared materials of one key.
        /// </summary>
        private class MaterialPack
        {
            public MaterialPack(Material original)
            {
                this.Original = original;
            }

            public Material Original { get; private set; }

            public Material Translucence { get; set; }

            public bool IsKept { get; set; }
        }
    }
}
