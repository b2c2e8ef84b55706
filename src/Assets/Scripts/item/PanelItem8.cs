/*
 * Cuts a picture into pieces, scatters them, and lets the player drag them back together. open
 * keeps one "s" child and slices it along lines between marker pairs. It registers each resulting
 * piece in piece and pushes the pieces apart. onDownItem strips physics from a grabbed piece or
 * group and starts the drag. onUpItem snaps the released item onto a nearby piece and flattens the
 * group under that piece. onCheck runs after each snap and finishes once one group holds every
 * piece.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class PanelItem8 : MonoBehaviour
{
  
	public GameObject yinfuInstantiate;
	public GameObject[] item;
	/// <summary>
	/// 1-based number of the image being solved; set by open and read by onCheck.
	/// </summary>
	private int currentItem;
	public GameObject starInstantiate;
	/// <summary>
	/// Every slice created by open. The value becomes false once that piece has been snapped onto
	/// another.
	/// </summary>
	private Dictionary<GameObject,bool> piece=new Dictionary<GameObject,bool>();
	private bool isPiece=true;
	/// <summary>
	/// Local positions of s1..sN in order, so listPos[k-1] is where image k's finished group
	/// returns. Start assumes a child "s"+i exists for every entry of item.
	/// </summary>
	private List<Vector3> listPos=new List<Vector3>();
	// Use this for initialization
	void Start ()
	{
		for (int i=1; i<=item.Length; i++) {
			GameObject this_item = transform.Find ("s" + i).gameObject;
			listPos.Add(this_item.transform.localPosition);
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
	}

	private void open (int currentItem)
	{

		this.currentItem = currentItem;
		for (int i=1; i<=item.Length; i++) {
			if (i == currentItem) {
				stop (i);
				item [i - 1].SetActive (false);
			} else {
				stop (i);
				item [i - 1].SetActive (false);
			}
		}
		for (int i=1; i<=item.Length; i++) {
			GameObject this_item=transform.Find("s"+i).gameObject;
			if(i==currentItem){
				this_item.SetActive(true);
				List<cutLine> listCutLine=new List<cutLine>();
				int c=1;
				int index=1;
				// Markers pair up as cut lines d1–d2, d3–d4, and so on, stopping at the first
				// incomplete pair. For example, d1..d5 gives two lines and d5 starts none.
				while(true){
					Transform tempDian=this_item.transform.Find("d"+c);
					Transform nextDian=this_item.transform.Find("d"+(c+1));
					if(tempDian!=null && nextDian!=null){
						cutLine cl=new cutLine();
						cl.vStart=tempDian.position;
						cl.vEnd=nextDian.position;
						listCutLine.Add(cl);
						c=c+2;
					}else{
						break;
					}
					index+=1;
				}

				List<SpriteSlicer2DSliceInfo> l = new List<SpriteSlicer2DSliceInfo>();
				// Every line slices, but only the final call collects its results into l.
				for (int j=1; j<=listCutLine.Count; j++) {
					if(j!=listCutLine.Count){
						SpriteSlicer2D.SliceAllSprites(listCutLine[j-1].vStart,listCutLine[j-1].vEnd);
					}else{
						SpriteSlicer2D.SliceAllSprites(listCutLine[j-1].vStart,listCutLine[j-1].vEnd,true,ref l);
					}
				}
				
				listCutLine.Clear();
				listCutLine=null;
			
			
			
				Debug.Log (l.Count);
				if (l.Count > 0) {
					for(int j=1;j<=l.Count;j++){
						for(int g=1;g<=l[j-1].ChildObjects.Count;g++){

							// Gravity is turned off and rotation frozen so pieces only drift from
							// the push below. The name "piece" routes a grab to the single-piece
							// case in onDownItem.
							piece.Add(l[j-1].ChildObjects[g-1],true);
							l[j-1].ChildObjects[g-1].GetComponent<Rigidbody2D>().gravityScale=0;
							l[j-1].ChildObjects[g-1].GetComponent<Rigidbody2D>().freezeRotation=true;

							l[j-1].ChildObjects[g-1].name="piece";

							tk2dUIItem ti=l[j-1].ChildObjects[g-1].AddComponent<tk2dUIItem>();
							ti.OnDownUIItem+=onDownItem;
							ti.OnReleaseUIItem+=onUpItem;
							l[j-1].ChildObjects[g-1].AddComponent<tk2dUIDragItem>();
							l[j-1].ChildObjects[g-1].gameObject.layer=LayerMask.NameToLayer("touch");
						}
					}
				}
				l.Clear();
				l=null;
				float angle=360/(float)piece.Count;
				float tempAngle=0;
				int index1=0;
				List<int> list=new List<int>();
				// Marker numbers 1..count are drawn without replacement, so each piece heads
				// toward a different marker. Markers d1 through d(count) must exist; with 4
				// pieces, d1–d4 are each used once in random order.
				for(int i1=1;i1<=piece.Count;i1++){
					list.Add(i1);
				}
				foreach(GameObject key in piece.Keys){
					index1++;
					int a=Random.Range(0,list.Count);
					Vector3 v3=this_item.transform.Find("d"+list[a]).position-key.transform.position;
					list.RemoveAt(a);
					v3=v3.normalized;
					v3.z=0;
					tempAngle+=angle;
					// Unit direction scaled by 4, applied at this panel's position.
					key.GetComponent<Rigidbody2D>().AddForceAtPosition(v3*4,transform.position);
				}
				list=null;
				
			}else{
				this_item.SetActive(false);
				Destroy(this_item);
			}
		}



	}
	private void stop (int currentItem)
	{
		if (currentItem == 1) {		
		}else if(currentItem==2){
		}else if(currentItem==3){
		}
	}
	private void play (int currentItem)
	{

		GameObject yinfu=Instantiate(yinfuInstantiate);
		yinfu.GetComponent<tk2dSprite>().SetSprite(Random.Range(1,5)+"0001");
		yinfu.transform.localEulerAngles=new Vector3(0,0,Random.Range(-20,20));
		// The note is parented under the finished image, placed at a random local spot, then rises
		// like the scene's other notes.
		yinfu.transform.parent=item[currentItem-1].transform;
		if(currentItem==1){
			yinfu.transform.localPosition=new Vector3(Random.Range(-3f,2.6f),Random.Range(-1.1f,.27f),0);
		}else if(currentItem==2){
			yinfu.transform.localPosition=new Vector3(Random.Range(-3f,2.6f),Random.Range(-1.1f,.27f),0);
		}else if(currentItem==3){
			yinfu.transform.localPosition=new Vector3(Random.Range(-3f,2.6f),Random.Range(-1.1f,.27f),0);
		}

		yinfu.transform.DOMoveY(Random.Range(2f,4f),Random.Range(2f,3f),false).SetSpeedBased(true).SetRelative(true).OnComplete(()=>{
			Destroy(yinfu);
		});
	}

	private void onDownItem(tk2dUIItem item){

		// The body is made Static and SlicedSprite and Rigidbody2D are removed so the piece stops
		// moving under physics.
		if(item.GetComponent<SlicedSprite>()){
			item.GetComponent<Rigidbody2D>().bodyType=RigidbodyType2D.Static;
			Destroy(item.GetComponent<SlicedSprite>());
			Destroy(item.GetComponent<Rigidbody2D>());
		}
		item.gameObject.layer=LayerMask.NameToLayer("touch");
		// A "parent" is a whole group: every child is lowered in sort order and stripped of
		// physics, and the drag starts on the root.
		if(item.gameObject.name.Equals("parent")){
			item.GetComponent<MeshRenderer>().sortingOrder=-10;
			for(int i=1;i<=item.transform.childCount;i++){
				item.transform.GetChild(i-1).GetComponent<MeshRenderer>().sortingOrder=-10;
				item.transform.GetChild(i-1).gameObject.layer=LayerMask.NameToLayer("touch");
				if(item.transform.GetChild(i-1).GetComponent<SlicedSprite>()){
					item.transform.GetChild(i-1).GetComponent<Rigidbody2D>().bodyType=RigidbodyType2D.Static;
					Destroy(item.transform.GetChild(i-1).GetComponent<SlicedSprite>());
					Destroy(item.transform.GetChild(i-1).GetComponent<Rigidbody2D>());
				}
			}
			item.GetComponent<tk2dUIDragItem>().uiItem=item;
			item.GetComponent<tk2dUIDragItem>().ButtonDown();
		}else if(item.gameObject.name.Equals("piece")){
			item.GetComponent<tk2dUIDragItem>().uiItem=item;
			item.GetComponent<tk2dUIDragItem>().ButtonDown();
			item.GetComponent<MeshRenderer>().sortingOrder=-10;	
		}else{
			
			Transform parent=item.transform.parent;
			parent.gameObject.name="child";
			item.transform.parent=transform;

			// Sorting order -10 draws the dragged pieces above resting ones at -19.
			item.GetComponent<MeshRenderer>().sortingOrder=-10;	
			parent.GetComponent<MeshRenderer>().sortingOrder=-10;	
			parent.gameObject.layer=LayerMask.NameToLayer("touch");
			if(parent.GetComponent<SlicedSprite>()){
				parent.GetComponent<Rigidbody2D>().bodyType=RigidbodyType2D.Static;
				Destroy(parent.GetComponent<SlicedSprite>());
				Destroy(parent.GetComponent<Rigidbody2D>());
			}

			if(parent.childCount>0){
				// Children are collected first, because reparenting while indexing GetChild would
				// shift indices and skip some.
				List<GameObject> list=new List<GameObject>();
				for(int i=1;i<=parent.childCount;i++){
					parent.GetChild(i-1).GetComponent<MeshRenderer>().sortingOrder=-10;	
					list.Add(parent.GetChild(i-1).gameObject);
				}
				for(int i=1;i<=list.Count;i++){
					list[i-1].transform.parent=item.transform;
					list[i-1].gameObject.layer=LayerMask.NameToLayer("touch");
					if(list[i-1].GetComponent<SlicedSprite>()){
						list[i-1].GetComponent<Rigidbody2D>().bodyType=RigidbodyType2D.Static;
						Destroy(list[i-1].GetComponent<SlicedSprite>());
						Destroy(list[i-1].GetComponent<Rigidbody2D>());
					}
				}
				list.Clear();
				list=null;
			}
			parent.transform.parent=item.transform;
			item.GetComponent<tk2dUIDragItem>().uiItem=item;
			item.GetComponent<tk2dUIDragItem>().ButtonDown();
			item.gameObject.name="parent";
		}

	}
	private void onUpItem(tk2dUIItem item){
		if(item.GetComponent<tk2dUIDragItem>()){
			item.GetComponent<tk2dUIDragItem>().ButtonRelease();
			item.GetComponent<MeshRenderer>().sortingOrder=-19;	
			if(item.transform.childCount>0){
				for(int i=1;i<=item.transform.childCount;i++){
					item.transform.GetChild(i-1).GetComponent<MeshRenderer>().sortingOrder=-19;	
				}
			}
			Transform newParent=null;
			// The first registered piece within 0.5 world units wins, skipping the item itself and
			// any piece already inside a group.
			foreach(KeyValuePair<GameObject,bool> kvp in piece){
				if(kvp.Key.Equals(item.gameObject)){
					continue;
				}
				if(kvp.Key.name.Equals("child")){
					continue;
				}
				if(Vector2.Distance(item.gameObject.transform.position,kvp.Key.transform.position)<=0.5f){

					newParent=kvp.Key.transform;
					// The collider stays off while the piece slides into place, so it can't be
					// grabbed mid-move; the completion callback turns it back on.
					item.GetComponent<Collider2D>().enabled=false;
					item.transform.parent=kvp.Key.transform;
					piece[item.gameObject]=false;
					item.gameObject.name="child";
					newParent.gameObject.name="parent";
					if(newParent.GetComponent<SlicedSprite>()){
						newParent.GetComponent<Rigidbody2D>().bodyType=RigidbodyType2D.Static;
						Destroy(newParent.GetComponent<SlicedSprite>());
						Destroy(newParent.GetComponent<Rigidbody2D>());
					}
					// Slides to the target's local origin at 5 units/s, landing exactly on it.
					item.transform.DOLocalMove(Vector3.zero, 5).SetSpeedBased(true).OnComplete(()=>{
						AudioManagerScript.getInstance().playFind();
						GameObject star=Instantiate(starInstantiate);
						star.transform.position=kvp.Key.transform.position;
						Destroy(star,1);
						item.GetComponent<Collider2D>().enabled=true;
						// The landed item's own children move onto newParent, so groups stay one
						// level deep and newParent.childCount counts every joined piece.
						if(item.transform.childCount>0){
							List<GameObject> list=new List<GameObject>();
							for(int i=1;i<=item.transform.childCount;i++){
								list.Add(item.transform.GetChild(i-1).gameObject);
							}
							for(int i=1;i<=list.Count;i++){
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

	private void onCheck(Transform parent){
		// Complete when one root holds all other pieces, e.g. 6 pieces need 5 children. The group
		// then moves to the stored position, the finished image replaces it, and onPieceDone is
		// sent to this panel's parent, which must exist.
		if(parent.childCount==piece.Count-1){
			parent.transform.DOLocalMove(listPos[currentItem-1], 5).SetSpeedBased(true).OnComplete(()=>{
				item[currentItem-1].SetActive(true);
				parent.gameObject.SetActive(false);
				isPiece=false;
				transform.parent.SendMessage("onPieceDone");
			});
		}
	}

}
