/*
 * Pulses a Text's alpha between 0 and 1, reversing direction each time the timer leaves that
 * range, about once a second.
 */
using UnityEngine;
using UnityEngine.UI;

public class SC_text_highscore : MonoBehaviour
{
	Text _txt;
	Color _col;

	void Awake()
	{
		_txt = GetComponent<Text>();
		_col = _txt.color;
	}

	void Start()
	{

	}

	float _step = 2.0f;
	float _timer;
	void Update()
	{
		_timer += Time.deltaTime * _step;

		if (_timer < 0.0f || _timer > 1.0f)
			_step *= -1.0f;

		_col.a = _timer;
		_txt.color = _col;
	}
}
