using TMPro;
using UnityEngine;

/// <summary>
/// Fades text alpha between 0.2 and 1, changing it only on every (skipFrames+1)th frame.
/// </summary>
[RequireComponent(typeof(TextMeshProUGUI))]
public class LoadingBlinking : MonoBehaviour
{
    public float blinkingRate = 1;
    public int skipFrames = 2;
    
    private int _updateCounter;
    private TextMeshProUGUI _text;
    private float _direction = -1;
    
    private void Start()
    {
        _text = GetComponent<TextMeshProUGUI>();
    }

    void Update()
    {
        if (_updateCounter++ == skipFrames)
        {
            Color c = _text.color;
            float a = c.a;
                    
            // Multiplied by skipFrames + 1 to make up for the skipped frames, e.g. rate 1 and skip 2
            // at 0.016 s changes alpha by 0.048 per update.
            a += (Time.deltaTime / blinkingRate) * _direction * (skipFrames + 1);
            if (a < 0.2f)
            {
                a = 0.2f;
                _direction = 1f;
            }
            else if (a > 1f)
            {
                a = 1f;
                _direction = -1f;
            }

            c.a = a;
            _text.color = c;
            _updateCounter = 0;
        }
    }
}
