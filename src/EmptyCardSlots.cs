/*
 * Lays out four slot sprites in a row at scene start. Each slot is offset from the first by
 * multiples of the director's xSpacing, so the fourth sits at three spacings.
 */
using UnityEngine;

public class EmptyCardSlots : MonoBehaviour
{
	public SpriteRenderer slot01;
	public SpriteRenderer slot02;
	public SpriteRenderer slot03;
	public SpriteRenderer slot04;

	public Color defaultColor;
	public Color highlightcolor;

	void Start () {
		slot01.transform.localPosition = Vector3.zero;
		slot02.transform.localPosition = new Vector3(GameSceneDirector.instance.xSpacing, 0, 0);
		slot03.transform.localPosition = new Vector3(GameSceneDirector.instance.xSpacing*2, 0, 0);
		slot04.transform.localPosition = new Vector3(GameSceneDirector.instance.xSpacing*3, 0, 0);
	}
}
