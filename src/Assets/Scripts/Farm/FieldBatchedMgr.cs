/*
 * Caches crop meshes and materials so field renderers can change appearance without creating
 * assets for each object. A lazily created singleton loads one mesh per growth step from prefabs
 * when first accessed, and ChangeMesh assigns those meshes by GrowStep. ChangeMaterial builds a
 * FieldMaterialPack for a crop id the first time that id is requested. It then assigns the
 * material for the requested UseType, so every renderer showing the same crop and use type gets
 * the same Material object.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Melvator.Farm
{
    public class FieldMaterialPack
    {
        public FieldMaterialPack(string cropid)
        {            
            string pathcrop = string.Format("facility/Field/Crop/{0}.png", cropid);
            // The texture is loaded only when the shared cache lacks it; the indexer below expects
            // LoadTexture to have stored it under this path key.
            if (!Melvator.Util.StaticObjects.Instance.LoadedTextures.ContainsKey(pathcrop))
            {
                Melvator.Util.Preload.LoadTexture(pathcrop);
            }

            UnityEngine.Texture texcrop = Melvator.Util.StaticObjects.Instance.LoadedTextures[pathcrop];
            // There is one slot per use type, indexed by the UseType integer value, and
            // ChangeMaterial reads the slots by that index.
            CropMaterials = new Material[4];
            for (int i = 0; i < 4; i++)
            {
                string shadername = null;
                // Grow and Blind use the opaque texture shader, and the other two slots use the
                // cutout shader.
                if (i == (int)UseType.Grow || i == (int)UseType.Blind)
                {
                    shadername = "Melvator/Texture";
                }
                else
                {
                    shadername = "Melvator/Transparent Cutout";
                }
                // If the shader cache is absent or lacks this shader, the slot stays null and
                // ChangeMaterial logs an error when it assigns it.
                if (null != Melvator.Util.StaticObjects.Instance.ShaderCache &&
                    true == Melvator.Util.StaticObjects.Instance.ShaderCache.ContainsKey(shadername))
                {
                    Shader shader = Melvator.Util.StaticObjects.Instance.ShaderCache[shadername];
                    if (null != shader)
                    {
                        CropMaterials[i] = new Material(shader);
                        CropMaterials[i].name = ((UseType)i).ToString();
                        CropMaterials[i].mainTexture = texcrop;
                    }
                }
            }
        }

        public Material[] CropMaterials { get; private set; }

    }


    public class FieldBatchedMgr
    {
        private Dictionary<GrowStep, Mesh> CropMeshs = new Dictionary<GrowStep, Mesh>();
        private Dictionary<string, FieldMaterialPack> CropMaterialpacks = new Dictionary<string, FieldMaterialPack>();
        private static FieldBatchedMgr _instance = null;
        public static FieldBatchedMgr Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new FieldBatchedMgr();
                    // The bool result is ignored, so a failed load leaves some growth steps
                    // without a mesh.
                    _instance.InitMeshs();
                }
                return _instance;
            }
        }

        public FieldMaterialPack AddMaterialPack(string cropid)
        {
            FieldMaterialPack field = new FieldMaterialPack(cropid);

            CropMaterialpacks[cropid] = field;

            return field;
        }
        
        private bool InitMeshs()
        {
            const int MAXSTEPNUM = 3;
            // Steps 1 to 3 map to crop_step1 to crop_step3, and loading stops at the first missing
            // prefab or MeshFilter, so later steps get no mesh.
            for (int i = 1; i <= MAXSTEPNUM; i++)
            {
                string path = string.Format("facility/Field/Crop/crop_step{0}.prefab", i.ToString());
                GameObject obj = Assets.Load<GameObject>(path);
                if (null == obj)
                {                    
                    return false;
                }

                MeshFilter mesfilter = obj.GetComponent<MeshFilter>();
                if (null == mesfilter)
                {
                    return false;
                }

                CropMeshs[(GrowStep)i] = mesfilter.sharedMesh;
            }

            return true;
        }

        public bool ChangeMesh(MeshFilter meshfilter, GrowStep step)
        {
            if (null == this.CropMeshs)
            {
                return false;
            }

            Mesh mes;
            // A step with no loaded mesh returns false and leaves the filter's current mesh
            // unchanged.
            if (false == CropMeshs.TryGetValue(step, out mes))
            {
                return false;
            }

            if (null == mes)
            {
                return false;
            }

            meshfilter.sharedMesh = mes;
            return true;
        }

        public bool ChangeMaterial(string id,Renderer renderer, UseType usetype)
        {
            if(string.IsNullOrEmpty(id) || null == renderer)
            {
                return false;
            }

            FieldMaterialPack pack = null;
            if (false == CropMaterialpacks.TryGetValue(id, out pack))
            {
                // Packs are built on demand, so the first request for a crop id pays the cost of
                // loading the texture and creating the materials.
                pack = AddMaterialPack(id);
            }

            int typeidx = (int)usetype;
            if(pack.CropMaterials.Length <= typeidx)
            {
                return false;
            }

            if(null == pack.CropMaterials[typeidx])
            {
                Debug.LogErrorFormat("Error!! {0} {1}", renderer.sharedMaterial, pack.CropMaterials[typeidx]);
            }

            // A null slot is still assigned after the error is logged, and the method returns true
            // in that case.
            renderer.sharedMaterial = pack.CropMaterials[typeidx];
            return true;
        }
    }

}
