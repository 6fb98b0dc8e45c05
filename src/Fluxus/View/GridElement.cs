/*
 * One clickable grid cell: Setup picks its sprite, and HighLight, Right and Wrong give timed
 * feedback that Normal undoes by restoring a white colour and zero rotation.
 */
using UnityEngine;
using UnityEngine.UI;

public class GridElement : MonoBehaviour {

    public Button button;
    public Image itemImage;
    public Color[] simultaneosHighLightColors;
    public Sprite[] itemSprites;

	public void Setup(int spriteIndex)
    {
        // Wraps an out-of-range index back by one array length, e.g. cell 9 with 8 sprites shows
        // sprite 1; it wraps only once.
        if (spriteIndex > itemSprites.Length - 1)
            spriteIndex -= itemSprites.Length;

        itemImage.sprite = itemSprites[spriteIndex];
    }

    public void HighLight(int simultaneosIndex)
    {
        button.image.color = simultaneosHighLightColors[simultaneosIndex];
        Invoke("Normal", 0.5f);
    }

    public void Normal()
    {
        button.image.color = Color.white;
        button.transform.eulerAngles = Vector3.zero;
    }

    public void Right(int simultaneousIndex)
    {
        HighLight(simultaneousIndex);
        Invoke("Normal", 0.3f);
    }

    public void Wrong()
    {
        iTween.ShakeRotation(this.gameObject, Vector3.forward * 50, 0.2f);
        Invoke("Normal", 0.3f);
    }

}
