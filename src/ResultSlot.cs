/*
 * Plays one grade marker: Init resets its scale to 1 and applies the grade's colour. The marker
 * then grows by scaleSpeed and loses 1/fadeTime alpha each second, and it deactivates itself at
 * zero alpha. For example, a fadeTime of 0.5 from full alpha gives half a second.
 */
using UnityEngine;

public class ResultSlot : MonoBehaviour
{
    SpriteRenderer sr;

    [SerializeField] float fadeTime;
    [SerializeField] float scaleSpeed;

    float currentScale;
    Color color;

    void Awake()
    {
        sr = GetComponent<SpriteRenderer>();
    }

    public void Init(Color targetColor)
    {
        color = targetColor;
        transform.localScale = Vector3.one;
        sr.color = color;
        currentScale = 1;
    }

    void Update()
    {
        currentScale += Time.deltaTime * scaleSpeed;

        transform.localScale = new Vector3(currentScale, currentScale, 1);

        color.a -= Time.deltaTime / fadeTime;

        sr.color = color;

        if (color.a <= 0)
        {
            gameObject.SetActive(false);
        }
    }
}
