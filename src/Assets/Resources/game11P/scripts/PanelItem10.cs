/*
 * Runs a slicing puzzle: open cuts the chosen shape into physics pieces, scatters them, and lets
 * the player drag them back together. Object names carry the state: "piece" is loose, "parent" is
 * the root of a joined group, "child" is attached under a root. onDownItem freezes a grabbed
 * piece's physics and makes it the draggable root of its group. onUpItem snaps it under any other
 * non-child piece within 0.5 units and flattens the hierarchy. onCheck finishes once one root
 * holds every other piece, moving it home and messaging the parent object.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class PanelItem10 : MonoBehaviour {

	public GameObject yinfuInstantiate;

	public GameObject[] item;

	private int currentItem;

	public GameObject starInstantiate;

	/// <summary>
	/// Every sliced piece, keyed by object; the value goes false once the piece is attached under
	/// another. Its count is the total onCheck compares against.
	/// </summary>
	private Dictionary<GameObject,bool> piece=new Dictionary<GameObject, bool>();

	private bool isPiece=true;

	/// <summary>
	/// Local rest position of each "s" child, indexed by item number minus one; onCheck moves the
	/// finished shape back here.
	/// </summary>
	private List<Vector3> listPos=new List<Vector3>();

	// Use this for initialization
	void Start () {
		// Expects one child named "s1" to "sN" for each entry in item, or Find returns null here.
		for(int i=1;i<=item.Length;i++)
		{
			GameObject temp=transform.Find("s"+i).gameObject;
			listPos.Add(temp.transform.localPosition);
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// Hides every finished item, keeps only shape "s" plus currentItem, and destroys the other
	/// shapes.
	/// </summary>
	private void open(int currentItem)
	{
		this.currentItem=currentItem;
		for(int i=1;i<=item.Length;i++)
		{
			if(i==currentItem)
			{
				stop(i);
				item[i-1].SetActive(false);
			}else
			{
				stop(i);
				item[i-1].SetActive(false);
			}
		}

		for(int i=1;i<=item.Length;i++)
		{
			GameObject obj=transform.Find("s"+i).gameObject;
			if(i==currentItem)
			{
				obj.SetActive(true);
				List<cutLine> lineList=new List<cutLine>();
				int index=1;
				int count=1;
				// Marker children are read in pairs, d1 to d2, d3 to d4, and so on, stopping at
				// the first missing marker of a pair; four markers give two cut lines.
				while(true)
				{
					Transform tr1=obj.transform.Find("d"+index);
					Transform tr2=obj.transform.Find("d"+(index+1));
					if(tr1!=null && tr2!=null)
					{
						cutLine cl=new cutLine();
						cl.vStart=tr1.position;
						cl.vEnd=tr2.position;
						lineList.Add(cl);
						index+=2;
					}else
					{
						break;
					}
					count++;
				}

				List<SpriteSlicer2DSliceInfo> _ss=new List<SpriteSlicer2DSliceInfo>();

				for(int i1=1;i1<=lineList.Count;i1++)
				{
					// Every line cuts all sprites, but only the last cut fills _ss, so only pieces
					// reported by that final cut are registered.
					if(i1!=lineList.Count)
					{
						SpriteSlicer2D.SliceAllSprites(lineList[i1-1].vStart,lineList[i1-1].vEnd);
					}else
					{
						SpriteSlicer2D.SliceAllSprites(lineList[i1-1].vStart,lineList[i1-1].vEnd,true,ref _ss);
					}
				}


				lineList.Clear();
				lineList=null;

				Debug.Log(_ss.Count);

				if(_ss.Count>0)
				{
					for(int i2=1;i2<=_ss.Count;i2++)
					{
						for(int m=1;m<=_ss[i2-1].ChildObjects.Count;m++)
						{
							piece.Add(_ss[i2-1].ChildObjects[m-1],true);
							// Zero gravity and frozen rotation keep pieces drifting flat after the
							// scatter push instead of falling or spinning.
							_ss[i2-1].ChildObjects[m-1].GetComponent<Rigidbody2D>().gravityScale=0;
							_ss[i2-1].ChildObjects[m-1].GetComponent<Rigidbody2D>().freezeRotation=true;
							_ss[i2-1].ChildObjects[m-1].name="piece";

							tk2dUIItem su=_ss[i2-1].ChildObjects[m-1].AddComponent<tk2dUIItem>();
							su.OnDownUIItem+=onDownItem;
							su.OnReleaseUIItem+=onUpItem;
							_ss[i2-1].ChildObjects[m-1].AddComponent<tk2dUIDragItem>();
							_ss[i2-1].ChildObjects[m-1].gameObject.layer=LayerMask.NameToLayer("touch");

						}

					}
				}

				_ss.Clear();
				_ss=null;

				float angleStep=360f/piece.Count;
				float angle=0;

				int pieceNum=0;

				List<int> list=new List<int>();
				// Holds 1 to K for K pieces; each draw removes its number, so every piece is
				// pushed toward a different marker d1 to dK, and the shape needs at least K
				// markers.
				for(int i2=1;i2<=piece.Count;i2++)
				{
					list.Add(i2);
				}

				foreach(GameObject go in piece.Keys)
				{
					pieceNum++;

					int index1=UnityEngine.Random.Range(0,list.Count);

					Vector3 dir=obj.transform.Find("d"+list[index1]).position-go.transform.position;

					list.RemoveAt(index1);

					dir=dir.normalized;
					dir.z=0;
					angle+=angleStep;
					// Pushes with magnitude 4 along the unit direction.
					go.GetComponent<Rigidbody2D>().AddForceAtPosition(dir*4,transform.position);
				}
				list=null;
			}else
			{
				obj.SetActive(false);
				Destroy(obj);
			}
		}
	}

	private void stop(int currentItem)
	{
		if(currentItem==1)
		{

		}else if(currentItem==2)
		{

		}else if(currentItem==3)
		{

		}
	}

	/// <summary>
	/// Spawns a rising note sprite at a random local spot under item[currentItem-1] and destroys it
	/// when the relative, speed-based rise ends.
	/// </summary>
	private void play(int currentItem)
	{
		GameObject yinfu=Instantiate(yinfuInstantiate);

		yinfu.GetComponent<tk2dSprite>().SetSprite(UnityEngine.Random.Range(1,5)+"0001");

		yinfu.transform.localEulerAngles=new Vector3(0,0,UnityEngine.Random.Range(-20,20));

		yinfu.transform.parent=item[currentItem-1].transform;
		if(currentItem==1)
		{
			yinfu.transform.localPosition=new Vector3(UnityEngine.Random.Range(-2f,7.5f),UnityEngine.Random.Range(-1.1f,0.27f),0);
		}else if(currentItem==2)
		{
			yinfu.transform.localPosition=new Vector3(UnityEngine.Random.Range(-2f,7.5f),UnityEngine.Random.Range(-1.1f,0.27f),0);
		}else if(currentItem==3)
		{
			yinfu.transform.localPosition=new Vector3(UnityEngine.Random.Range(-2f,7.5f),UnityEngine.Random.Range(-1.1f,0.27f),0);
		}

		yinfu.transform.DOMoveY(UnityEngine.Random.Range(2f,4f),UnityEngine.Random.Range(2f,3f)).SetSpeedBased().SetRelative().OnComplete(delegate()
		                                                                                                                                  {
			Destroy(yinfu);
		});
	}

	private void onDownItem(tk2dUIItem item)
	{
		// A still-physical piece is made static and loses its slicing and body components, so it
		// stays where it is dragged.
		if(item.GetComponent<SlicedSprite>())
		{
			item.GetComponent<Rigidbody2D>().bodyType=RigidbodyType2D.Static;
			Destroy(item.GetComponent<SlicedSprite>());
			Destroy(item.GetComponent<Rigidbody2D>());
		}


		item.gameObject.layer=LayerMask.NameToLayer("touch");
		if(item.gameObject.name.Equals("parent"))
		{
			// Sorting order -10 draws the dragged group above resting pieces at -19.
			item.GetComponent<MeshRenderer>().sortingOrder=-10;
			for(int i=1;i<=item.transform.childCount;i++)
			{
				item.transform.GetChild(i-1).GetComponent<MeshRenderer>().sortingOrder=-10;
				item.transform.GetChild(i-1).gameObject.layer=LayerMask.NameToLayer("touch");

				if(item.transform.GetChild(i-1).GetComponent<SlicedSprite>())
				{
					item.transform.GetChild(i-1).GetComponent<Rigidbody2D>().bodyType=RigidbodyType2D.Static;
					Destroy(item.transform.GetChild(i-1).GetComponent<SlicedSprite>());
					Destroy(item.transform.GetChild(i-1).GetComponent<Rigidbody2D>());
				}
			}

			item.GetComponent<tk2dUIDragItem>().uiItem=item;
			item.GetComponent<tk2dUIDragItem>().ButtonDown();
		}else if(item.gameObject.name.Equals("piece"))
		{
			item.GetComponent<tk2dUIDragItem>().uiItem=item;
			item.GetComponent<tk2dUIDragItem>().ButtonDown();
			item.GetComponent<MeshRenderer>().sortingOrder=-10;
		}else
		{
			// A grabbed "child" becomes the new root: it moves under this panel, its former
			// siblings and its old parent move under it, and the old parent is renamed "child".
			// The whole group then follows the drag.
			Transform parent=item.transform.parent;
			parent.gameObject.name="child";
			item.transform.parent=transform;
			item.GetComponent<MeshRenderer>().sortingOrder=-10;
			parent.GetComponent<MeshRenderer>().sortingOrder=-10;
			parent.gameObject.layer=LayerMask.NameToLayer("touch");

			if(parent.GetComponent<SlicedSprite>())
			{
				parent.GetComponent<Rigidbody2D>().bodyType=RigidbodyType2D.Static;
				Destroy(parent.GetComponent<SlicedSprite>());
				Destroy(parent.GetComponent<Rigidbody2D>());
			}

			if(parent.childCount>0)
			{
				List<GameObject> list=new List<GameObject>();
				for(int i=1;i<=parent.childCount;i++)
				{
					parent.GetChild(i-1).GetComponent<MeshRenderer>().sortingOrder=-10;
					list.Add(parent.GetChild(i-1).gameObject);
				}

				for(int i=1;i<=list.Count;i++)
				{
					list[i-1].transform.parent=item.transform;
					list[i-1].gameObject.layer=LayerMask.NameToLayer("touch");

					if(list[i-1].GetComponent<SlicedSprite>())
					{
						list[i-1].GetComponent<Rigidbody2D>().bodyType=RigidbodyType2D.Static;
						Destroy(list[i-1].GetComponent<SlicedSprite>());
						Destroy(list[i-1].GetComponent<Rigidbody2D>());
					}
				}
				list.Clear();
				list=null;
			}
			parent.parent=item.transform;
			item.GetComponent<tk2dUIDragItem>().uiItem=item;
			item.GetComponent<tk2dUIDragItem>().ButtonDown();
			item.gameObject.name="parent";
		}
	}

	/// <summary>
	/// On release, restores the resting draw order, then joins the first other non-child piece
	/// whose centre lies within 0.5 units in x and y.
	/// </summary>
	private void onUpItem(tk2dUIItem item)
	{
		if(item.GetComponent<tk2dUIDragItem>())
		{
			item.GetComponent<tk2dUIDragItem>().ButtonRelease();
			item.GetComponent<MeshRenderer>().sortingOrder=-19;
			if(item.transform.childCount>0)
			{
				for(int i=1;i<=item.transform.childCount;i++)
				{
					item.transform.GetChild(i-1).GetComponent<MeshRenderer>().sortingOrder=-19;
				}
			}
			
			
			Transform newParent=null;
			foreach(KeyValuePair<GameObject,bool> kvp in piece)
			{
				if(kvp.Key.Equals(item.gameObject))
				{
					continue;
				}

				if(kvp.Key.name.Equals("child"))
				{
					continue;
				}

				if(Vector2.Distance(item.gameObject.transform.position,kvp.Key.transform.position)<=0.5f)
				{
					newParent=kvp.Key.transform;
					
					// The collider stays off during the snap tween so the moving piece cannot be
					// grabbed halfway.
					item.GetComponent<Collider2D>().enabled=false;
					
					item.transform.parent=kvp.Key.transform;
					
					piece[item.gameObject]=false;
					
					item.gameObject.name="child";
					newParent.gameObject.name="parent";
					
					if(newParent.GetComponent<SlicedSprite>())
					{
						newParent.GetComponent<Rigidbody2D>().bodyType=RigidbodyType2D.Static;
						Destroy(newParent.GetComponent<SlicedSprite>());
						Destroy(newParent.GetComponent<Rigidbody2D>());
					}
					
					// Slides into the new parent's origin at 5 units per second; on arrival it
					// plays a sound, shows a star for 1 s, and re-enables the collider.
					item.transform.DOLocalMove(Vector3.zero,5).SetSpeedBased().OnComplete(delegate() {
						AudioManagerScript.getInstance().playFind();
						GameObject go=Instantiate(starInstantiate);
						go.transform.position=kvp.Key.transform.position;
						Destroy(go,1f);
						item.GetComponent<Collider2D>().enabled=true;
					
						// Moves the snapped piece's own children up to the new parent, keeping
						// every group one level deep so onCheck can count direct children.
						if(item.transform.childCount>0)
						{
							List<GameObject> list=new List<GameObject>();
							for(int i=1;i<=item.transform.childCount;i++)
							{
							
								list.Add(item.transform.GetChild(i-1).gameObject);
							}
							for(int i=1;i<=list.Count;i++)
							{
								list[i-1].transform.parent=newParent;
							}
							list.Clear();
							list=null;
						}
						onCheck(newParent);
					});
					
					break;
				}
			}
		}
	}

	/// <summary>
	/// Done when one root directly holds every other piece, e.g. 5 pieces and 4 children.
	/// </summary>
	private void onCheck(Transform parent)
	{
		if(parent.childCount==piece.Count-1)
		{
			parent.transform.DOLocalMove(listPos[currentItem-1],5).SetSpeedBased().OnComplete(delegate() {
				item[currentItem-1].SetActive(true);
				parent.gameObject.SetActive(false);
				isPiece=false;
				// By default SendMessage requires a receiver of "onPieceDone" on the parent
				// object.
				transform.parent.SendMessage("onPieceDone");
			});
		}
	}
}
