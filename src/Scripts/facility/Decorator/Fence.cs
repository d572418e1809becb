/*
 * Draws connected fence pieces on a grid: each fence looks at the other fences with the same
 * facility DataId and turns its own connector pieces on or off. Start finds the named child
 * objects and registers the fence in the shared StaticObjects.Instance.FenceList through SetInfo.
 * UpdateLink runs when the fence's cell changes, when it is forced, or when the fence is being
 * removed, and then calls Link on every fence of the same DataId. Link rebuilds a fence's
 * connectors from scratch and then picks the plain or rotated center piece.
 */
using UnityEngine;
using Melvator.Util;
using Melvator.Util.Info;
using System;
namespace Melvator.Farm
{
    public class Fence : MonoBehaviour
    {
        /// <summary>
        /// Set only when Center, Left and Right were all found, and every public entry point except
        /// Unlink returns early while it is false.
        /// </summary>
        private bool init;
        private Facility facility;
        private GameObject centerObj;

        private GameObject centerRotateObj;
   
        private GameObject leftObj;
        private GameObject rightObj;

        private readonly string centerName  = "Center";
        private readonly string centerRotateName  = "Center_Rotate";
        private readonly string leftName    = "Left";
        private readonly string rightName   = "Right";

        /// <summary>
        /// -10 is an impossible cell, so the first UpdateLink always sees a change.
        /// </summary>
        private int col = -10;
        private int row = -10;

        /// <summary>
        /// Set by Unlink so that UpdateLink goes on even when the cell has not changed.
        /// </summary>
        private bool destroy = false;
        void Start()
        {
            facility = GetComponent<Facility>();
            if(null == facility)
            {
                return;
            }

            Transform[] trns = GetComponentsInChildren<Transform>();
            foreach(Transform trn in trns)
            {
                if(null == trn)
                {
                    continue;
                }

                if(trn.name.Equals(centerName))
                {
                    centerObj = trn.gameObject;
                }
                else if(trn.name.Equals(centerRotateName))
                {
                    centerRotateObj = trn.gameObject;
                    // The rotated center starts hidden, and only Rotate turns it on.
                    centerRotateObj.SetActive(false);
                }
                else if(trn.name.Equals(leftName))
                {
                    leftObj = trn.gameObject;
                }
                else if(trn.name.Equals(rightName))
                {
                    rightObj = trn.gameObject;
                }
                else{
                }
            }

            // With any of these pieces missing, init stays false and the fence is never added to
            // FenceList.
            if(null == centerObj || null == leftObj || null == rightObj)
            {
                return;
            }

            init = true;
            SetInfo();
        }



        public void SetInfo()
        {
            // The sentinel is reset here so that UpdateLink always relinks after a
            // re-registration.
            col = -10;
            row = -10;
            StaticObjects.Instance.FenceList.Add(this);
            UpdateLink();
        }

        public void UpdateLink(bool forcedMove = false)
        {
            if(!init)
            {
                return;
            }

            int _col = col;
            int _row = row;
            Coordinate.GetIndexByWorldPoint(transform.position, out col, out row);

            // forcedMove relinks even when the fence stays in the same cell, for example when
            // (3,4) stays (3,4).
            bool changed = _col != col || _row != row || forcedMove;
            if(!changed && !destroy)
            {
                // not changed position or info
                return;
            }

            // This fence gets relative false and so checks for a duplicate in its own cell, while
            // the others just recompute. After Unlink this fence is no longer in the list, so only
            // the remaining fences relink.
            for(int i = 0, cnt = StaticObjects.Instance.FenceList.Count; i < cnt; i++)
            {
                Fence obj = StaticObjects.Instance.FenceList[i];
                if(obj.facility.DataId != this.facility.DataId)
                {
                    continue;
                }

                obj.Link(obj != this);
            }
        }

        /// <summary>
        /// Hides both connectors first, so the state comes only from the current neighbours.
        /// </summary>
        private void Link(bool relative)
        {
            if(!init)
            {
                return;
            }
            
            // box base fence
            if(Farm.Instance.EditModeMgr.IsOnMarkingMode())
            {
                Vector3 pos = new Vector3(transform.position.x, transform.position.y, transform.position.z);
                // In marking mode, a height of 90 or more is treated as ground level before the
                // cell lookup.
                if(pos.y >= 90)
                {
                    pos.y = 0;
                }

                Coordinate.GetIndexByWorldPoint(pos, out col, out row);
            }
            else
            {
                Coordinate.GetIndexByWorldPoint(transform.position, out col, out row);    
            }
            leftObj.SetActive(false);
            rightObj.SetActive(false);

            // If another fence of the same DataId is already in this cell, both connectors stay
            // hidden and Rotate is not called.
            if(!relative)   // only update myself
            {
                for(int i = 0, cnt = StaticObjects.Instance.FenceList.Count; i < cnt; i++)
                {
                    Fence obj = StaticObjects.Instance.FenceList[i];

                    if(obj == this)
                    {
                        continue;
                    }

                    if(obj.facility.DataId != this.facility.DataId)
                    {
                        continue;
                    }

                    if(col == obj.col && row == obj.row)
                    {
                        return;
                    }
                }
            }

            Facility rightFacility = null;
            // A floating facility uses its floating coordinates, so moving pieces are matched by
            // where they are shown.
            int facCol = facility.IsFloating ? facility.floatingCol : facility.Col;
            int facRow = facility.IsFloating ? facility.floatingRow : facility.Row;
            for(int i = 0, cnt = StaticObjects.Instance.FenceList.Count; i < cnt; i++)
            {
                Fence obj = StaticObjects.Instance.FenceList[i];
                Facility fac = obj.facility;

                if(obj == this)
                {
                    continue;
                }

                if(obj.facility.DataId != this.facility.DataId)
                {
                    continue;
                }

                // The right piece links to the fence at col-1, and a fence at col+1 gets its own
                // right piece set. For example, a fence at (5,3) shows its right piece when
                // another is at (4,3).
                if(row == obj.row)
                {
                    if(col - 1 == obj.col && !destroy)
                    {
                        rightObj.SetActive(!obj.destroy);   
                    }
                    if(col + 1 == obj.col)
                    {
                        // A floating neighbour's piece is changed only when this fence is being
                        // removed.
                        if(!obj.facility.IsFloating || destroy)
                        {
                            obj.rightObj.SetActive(!destroy);
                        }
                    }
                }
                else if(col == obj.col)
                {
                    // The left piece does the same along the row axis, linking to the fence at
                    // row-1.
                    if(row - 1 == obj.row && !destroy)
                    {
                        leftObj.SetActive(!obj.destroy);    
                    }
                    if(row + 1 == obj.row)
                    {
                        if(!obj.facility.IsFloating || destroy)
                        {
                            obj.leftObj.SetActive(!destroy);
                        }
                    }
                }

                // create right normal fence base right aligned building.
                int objFacCol = fac.IsFloating ? fac.floatingCol : fac.Col;
                int objFacRow = fac.IsFloating ? fac.floatingRow : fac.Row;
                // Looks for a same-DataId facility one column to the right, at facCol+1, in the
                // same row.
                if(objFacCol - 1 == facCol && objFacRow == facRow)
                {
                    rightFacility = fac;
                }
            }

            // If no such fence exists, any building on the tile at col+1 counts as a right
            // neighbour.
            if(null == rightFacility && Farm.Instance.Terrain.Tiles.IsValidTile(col + 1, row))
            {
                rightFacility = Farm.Instance.Terrain.Tiles[col + 1, row].GetBuilding();
            }

            // Uses the rotated center only when there is neither a right connector nor a facility
            // on the right.
            Rotate(!rightObj.activeSelf && null == rightFacility);
        }

        public void Unlink()
        {
            if(!StaticObjects.Instance.FenceList.Contains(this))
            {
                return;
            }

            StaticObjects.Instance.FenceList.Remove(this);
            // Removing the fence before UpdateLink means the other fences no longer find it when
            // they relink.
            destroy = true;

            UpdateLink();
        }


        /// <summary>
        /// Does nothing when the prefab has no Center_Rotate child.
        /// </summary>
        public void Rotate(bool rotated)
        {
            if(null == centerRotateObj)
            {
                return;
            }

            centerObj.SetActive(!rotated);
            centerRotateObj.SetActive(rotated);
        }
	}
}
