/*
 * Draws the fence pieces of a grid decoration so that it joins up with decorations in the four
 * neighbouring cells. Init caches three child objects. Link works out which side two cells share
 * and has each deco record the other under opposite directions. Connect and Disconnect then switch
 * the child pieces on or off to match the links each deco holds. A deco draws its own piece only
 * for Up and Right links and hides its centre post for Left and Down, so a shared edge is drawn by
 * one side only.
 */
using UnityEngine;
using System.Collections.Generic;


namespace Melvator.Farm
{
	public class LinkableDeco : MonoBehaviour {
		
		/// <summary>
		/// Filled in Init from the children named Center, Left and Right; upFence is taken from the
		/// Left child.
		/// </summary>
		public GameObject centerFence, upFence, rightFence;
		/// <summary>
		/// Stays false until all three children are found. While false, Connect, Disconnect and
		/// DisconnectAll do nothing and IsFull reports true.
		/// </summary>
		private bool initCompleted = false;
		
		/// <summary>
		/// Values run clockwise from Up, so adding 2 modulo Max gives the opposite side: Right (1)
		/// becomes Left (3), and Down (2) becomes Up (0).
		/// </summary>
		public enum Direction {
			None = -1, Up = 0, Right = 1, Down = 2, Left = 3, Max = 4,
		}
		/// <summary>
		/// Holds one neighbour per side, so its count reaches 4 only when every side is linked.
		/// </summary>
		private Dictionary<Direction, LinkableDeco> linkedDeco;
		
		void Start() {
			Init();
		}
		
		/// <summary>
		/// If a child is missing, it returns before setting the flag, so a later call retries the
		/// lookup.
		/// </summary>
		public void Init() {
            if (initCompleted) {
                 	return;
            }

            this.linkedDeco = new Dictionary<Direction, LinkableDeco>();

            if (null == transform.FindChild("Center") || null == transform.FindChild("Left") || null == transform.FindChild("Right")) return;

			centerFence = transform.FindChild("Center").gameObject;
			upFence = transform.FindChild("Left").gameObject;
			rightFence = transform.FindChild("Right").gameObject;
			
			centerFence.SetActive(true);
			upFence.SetActive(false);
			rightFence.SetActive(false);
			
			initCompleted = true;
		}

		/// <summary>
		/// Cells that are not next to each other in a row or column are ignored. Example: (row 2,
		/// col 5) with (row 2, col 4) gives Right, so deco1 stores deco2 under Right and deco2
		/// stores deco1 under (1+2)%4 = Left.
		/// </summary>
		public static void Link(LinkableDeco deco1, LinkableDeco deco2, int row1, int col1, int row2, int col2) {
			Direction direction = Direction.Up;
			if (CheckIsNeighbor(row1, col1, row2, col2, out direction) == false) {
				return;
			}
			
			deco1.Connect(direction, deco2);
			deco2.Connect((Direction)(((int)direction + 2) % (int)Direction.Max), deco1);
		}
		
		/// <summary>
		/// Compares cell 1 with cell 2. One column higher is Right, one row higher is Up, one
		/// column lower is Left and one row lower is Down. Diagonal, equal or distant cells return
		/// false with direction None.
		/// </summary>
		private static bool CheckIsNeighbor(int row1, int col1, int row2, int col2, out Direction direction) {
			direction = Direction.None;
			if ((row1 == row2)     && (col1 == col2 + 1)) direction = Direction.Right;   
			else if ((row1 == row2 + 1) && (col1 == col2    )) direction = Direction.Up;    
			else if ((row1 == row2)     && (col1 == col2 - 1)) direction = Direction.Left;  
			else if ((row1 == row2 - 1) && (col1 == col2    )) direction = Direction.Down;
			else return false;
			return true;
		}
		
		/// <summary>
		/// Up and Right show their own fence piece together with the centre post, while a Left or
		/// Down link hides the centre post. A repeated direction overwrites the stored neighbour.
		/// </summary>
		private void Connect(Direction direction, LinkableDeco deco) {
            if (!initCompleted)
            {
                 	return;
            }

            if (direction == Direction.Right) {
				rightFence.SetActive(true);
				centerFence.SetActive(true);
			}
			else if (direction == Direction.Up) {
				upFence.SetActive(true);
				centerFence.SetActive(true);
			}
			else {
				centerFence.SetActive(false);
			}
			
			if (linkedDeco.ContainsKey(direction)) {
				linkedDeco[direction] = deco;
			} else {
				linkedDeco.Add(direction, deco);
			}
		}
		
		/// <summary>
		/// Called from a neighbour's DisconnectAll with the side that faces that neighbour; a
		/// direction with no stored link is ignored.
		/// </summary>
		private void Disconnect(Direction direction) {
            if (!initCompleted)
            {
                 	return;
            }

            if (linkedDeco.ContainsKey(direction) == false) return;
            

                    linkedDeco.Remove(direction);
                    if (direction == Direction.Right)
                    {
                        rightFence.SetActive(false);
                    }
                    else if (direction == Direction.Up)
                    {
                        upFence.SetActive(false);
                    }

                    LinkableDeco leftDeco = null;
                    LinkableDeco downDeco = null;
                    linkedDeco.TryGetValue(Direction.Left, out leftDeco);
                    linkedDeco.TryGetValue(Direction.Down, out downDeco);

                    // The centre post comes back only when no Left or Down link remains, because
                    // those are the links that hid it in Connect.
                    if (leftDeco == null && downDeco == null)
                    {
                        centerFence.SetActive(true);
						
                    }
                			
		}
		
		public void DisconnectAll() {
				
            if (!initCompleted)
            {
				return;
            }

            // Each neighbour drops the link on its side facing this deco. That changes only the
            // neighbours' dictionaries, so iterating this one is unaffected.
            foreach (KeyValuePair<Direction, LinkableDeco> deco in linkedDeco)
            {
                deco.Value.Disconnect((Direction)(((int)deco.Key + 2) % (int)Direction.Max));
            }
            linkedDeco.Clear();

				// Returns to the unlinked look that Init sets up.
				centerFence.gameObject.SetActive(true);
				upFence.gameObject.SetActive(false);
				rightFence.gameObject.SetActive(false);
		}
		
		public bool IsFull() {
            // An uninitialised deco counts as full, so callers treat it as having no free side.
            if (!initCompleted)
            {
                 	return true;
            }

            return (linkedDeco.Count == 4);
		}
	}

}
