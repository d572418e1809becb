using System.Collections.Generic;
using Melvator.Types;
using UnityEngine;

namespace Melvator.Farm
{
    /// <summary>
    /// What a MarkingObj shows: its marker (Default, the facility out of sight) or its facility (Hide).
    /// </summary>
    public enum CurState
    {
        Default,
        Hide,
    }

    /// <summary>
    /// A flat marker of edit mode's marking mode (MarkingObjMgr): it stands on the ground in the color of its facility's
    /// type while the facility itself (or an unexpanded area, or the livestock of a cage) is raised out of sight, and
    /// shows the facility again when it is picked.
    /// </summary>
    public class MarkingObj : MonoBehaviour
    {
        private Vector3 groundPosition;
        private float raiseHeight;
        private bool isFacilityRaised;
        private readonly List<Livestock> livestocks = new List<Livestock>();

        /// <summary>
        /// The facility's (or area's) object the marker stands for.
        /// </summary>
        public GameObject FacilityObject { get; private set; }

        /// <summary>
        /// The facility the marker stands for; null for an area.
        /// </summary>
        public Facility facility { get; private set; }

        public FacilityType FacilityType { get; private set; }

        public CurState CurState { get; private set; }

        /// <summary>
        /// Binds the marker to the object standing at position; raiseHeight is how far the object is lifted out of sight.
        /// A cage's marker also hides the cage's livestock.
        /// </summary>
        public void Init(GameObject facilityObject, Vector3 position, FacilityType type, float raiseHeight)
        {
            this.FacilityObject = facilityObject;
            this.facility = facilityObject != null ? facilityObject.GetComponent<Facility>() : null;
            this.FacilityType = type;
            this.raiseHeight = raiseHeight;
            this.groundPosition = position;
            this.isFacilityRaised = false;
            this.CurState = CurState.Hide;
            this.livestocks.Clear();

            if (this.facility != null)
            {
                this.FitFootprint();

                if (type == FacilityType.Cage && this.facility.Model != null && this.facility.Model.Livestocks != null)
                {
                    foreach (string livestockId in this.facility.Model.Livestocks)
                    {
                        Facility found;
                        if (Farm.Instance.Terrain.Facilities.TryGetValue(livestockId, out found))
                        {
                            this.AddLiveStocks(found as Livestock);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A livestock put into the cage is hidden and shown with it.
        /// </summary>
        public void AddLiveStocks(Livestock livestock)
        {
            if (livestock == null || this.livestocks.Contains(livestock))
            {
                return;
            }

            this.livestocks.Add(livestock);
            if (this.isFacilityRaised)
            {
                livestock.transform.position += Vector3.up * this.raiseHeight;
            }
        }

        /// <summary>
        /// Shows the marker and lifts the facility out of sight.
        /// </summary>
        public void ShowMarkingHideFacility()
        {
            this.gameObject.SetActive(true);
            this.SetFacilityRaised(true);
            this.CurState = CurState.Default;
        }

        /// <summary>
        /// Hides the marker and sets the facility back on the ground. In marking mode the marker is listed among those
        /// to show again when the player taps the farm.
        /// </summary>
        public void HideMarkingShowFacility()
        {
            this.SetFacilityRaised(false);
            this.gameObject.SetActive(false);
            this.CurState = CurState.Hide;

            MarkingObjMgr manager = Farm.Instance != null ? Farm.Instance.EditModeMgr.MarkingObjMgr : null;
            if (manager != null && manager.IsOnMarkingMode && !manager.CurHideMarkingObjs.Contains(this))
            {
                manager.CurHideMarkingObjs.Add(this);
            }
        }

        /// <summary>
        /// The facility has landed elsewhere (or turned): the marker follows it.
        /// </summary>
        public void MoveMarkingObject()
        {
            if (this.FacilityObject == null)
            {
                return;
            }

            Vector3 position = this.FacilityObject.transform.position;
            if (this.isFacilityRaised)
            {
                position -= Vector3.up * this.raiseHeight;
            }
            this.groundPosition = position;
            this.transform.position = position;
            this.FitFootprint();
        }

        /// <summary>
        /// Colors the marker with the current edit mode's material for its type (a decoration's own type first).
        /// </summary>
        public void SetRenderer()
        {
            Renderer markerRenderer = this.GetComponent<Renderer>();
            if (markerRenderer == null || Farm.Instance == null)
            {
                return;
            }

            EditModeMgr editModeMgr = Farm.Instance.EditModeMgr;
            Material material = null;

            Dictionary<DecoType, Material> decoMaterials = editModeMgr.GetDecoTypeMaterials();
            if (decoMaterials != null && this.facility != null && this.facility.Data != null && this.FacilityType == FacilityType.Deco)
            {
                decoMaterials.TryGetValue(this.facility.Data.DecoType, out material);
            }

            Dictionary<FacilityType, Material> facilityMaterials = editModeMgr.GetFacilityTypeMaterials();
            if (material == null && facilityMaterials != null)
            {
                facilityMaterials.TryGetValue(this.FacilityType, out material);
            }

            if (material != null)
            {
                markerRenderer.sharedMaterial = material;
            }
        }

        /// <summary>
        /// A facility's marker covers its cells.
        /// </summary>
        private void FitFootprint()
        {
            if (this.facility == null || this.facility.Data == null || this.facility.Model == null)
            {
                return;
            }

            Vector3 scale = this.transform.localScale;
            this.transform.localScale = new Vector3(this.facility.RowSize, scale.y, this.facility.ColSize);
        }

        private void SetFacilityRaised(bool raised)
        {
            if (this.isFacilityRaised == raised)
            {
                return;
            }
            this.isFacilityRaised = raised;

            if (this.FacilityObject != null)
            {
                this.FacilityObject.transform.position = raised ? this.groundPosition + Vector3.up * this.raiseHeight : this.groundPosition;
            }

            Vector3 lift = Vector3.up * (raised ? this.raiseHeight : -this.raiseHeight);
            for (int i = this.livestocks.Count - 1; i >= 0; i--)
            {
                if (this.livestocks[i] == null)
                {
                    this.livestocks.RemoveAt(i);
                    continue;
                }
                this.livestocks[i].transform.position += lift;
            }
        }
    }
}
