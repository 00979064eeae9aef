/*
 * Plays a one-shot explosion on a UI Image. It preloads fifteen frames from Resources and hides
 * itself. Each Play moves it to a position, steps through the frames once and hides it again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AnimController : MonoBehaviour
{
    private Image image;

    private List<Sprite> spriteList = new List<Sprite>();

    private void Start()
    {
        for (int i = 0; i < 15; i++)
        {
            spriteList.Add(Resources.Load<Sprite>(string.Format("Texture/explode_{0}", i)));
        }

        image = this.GetComponent<Image>();

        this.gameObject.SetActive(false);
    }

    public void Play(Vector3 targetPos)
    {
        this.transform.position = targetPos;
        this.gameObject.SetActive(true);
        this.StartCoroutine(PlayAnimation());
    }

    public IEnumerator PlayAnimation() {

        int index = 0;

        while (index < spriteList.Count) {

            image.sprite = spriteList[index++];
            // Fifteen frames at 0.015 s each take about 0.225 s, or longer when the frame rate is
            // low.
            yield return new WaitForSeconds(0.015f);
        }

        this.gameObject.SetActive(false);

    }

}
