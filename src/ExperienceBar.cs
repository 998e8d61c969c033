/*
 * Animates the mesh's first blend-shape weight toward 100 minus the target, stepping down by 1 or
 * up by 3 every 0.01 s. On reaching 0 it snaps back to 100.
 */
using System.Collections;
using UnityEngine;

public class ExperienceBar : MonoBehaviour
{
	public SkinnedMeshRenderer skm;

	void Start()
	{
		skm = gameObject.GetComponent<SkinnedMeshRenderer>();
	}
	public int bSize = 100;
	public IEnumerator ExperienceAnim(int target) {
		skm = gameObject.GetComponent<SkinnedMeshRenderer>();
		while(bSize != 100-target) {
			if(bSize > 100-target) {
				bSize-=1;	
			} else if(bSize < 100-target) {
				bSize+=3;
			}
			skm.SetBlendShapeWeight(0, bSize);
			yield return new WaitForSeconds(0.01f);
		}

		if(bSize == 0) {
			bSize = 100;
			skm.SetBlendShapeWeight(0, bSize);
		}
		yield return null;
	}
}
