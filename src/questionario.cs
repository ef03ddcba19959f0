/*
 * Runs a questionnaire of up to seven questions, lettered a to g, whose texts come from game_data.
 * Each accepted button_click appends the chosen letter to answers_sequence, advances
 * current_question and restarts a fade. Update fades the question and answers from invisible to
 * opaque and loads the next question partway through. Once a question has no usable text, exit is
 * set, and from then on every Update passes the letter string to exit_questions.
 */
using UnityEngine;
using UnityEngine.UI;

public class questionario : MonoBehaviour {

	public Image panel;
	public Text question;
	public Image[] answers;
	float fade_answers_time = -1;
	int given_answer = -1;

	int current_question = 0;
	bool exit = false;

	string answers_sequence = "";

	game_data _gamedata;

	// Use this for initialization
	void Start () {
		enter ();
	}


	/// <summary>
	/// Resets all progress, so the same component can be run again. The first question is shown at
	/// once.
	/// </summary>
	public void enter() {
		_gamedata = game_data.Instance();
		fade_answers_time = -1;
		given_answer = -1;
		current_question = 0;
		exit = false;

		answers_sequence = "";

		set_question();

	}

	// Update is called once per frame
	void Update () {

		if (exit) {
			_gamedata._game.exit_questions(answers_sequence);
		}


		// fade_answers_time runs from -1 to 1. Alpha is clamped, so everything stays invisible
		// below 0. Crossing -0.5 swaps in the next question while it is still hidden. Until that
		// point, the answer just chosen stays fully opaque.
		if (fade_answers_time < 1) {

			float old = fade_answers_time;
			fade_answers_time += Time.deltaTime;
			if (fade_answers_time > 1) fade_answers_time = 1;
			if (old < -.5f && fade_answers_time > -.5f) {
				set_question();
			}
			for(int n = 0; n < answers.Length; n++) {
				Color c = answers[n].color;
				c.a = Mathf.Clamp(fade_answers_time, 0, 1);
				if (n == given_answer && fade_answers_time < -.5f) {
					c.a = 1;
				}
				answers[n].color = c;
				c = answers[n].transform.GetChild(0).gameObject.GetComponent<Text>().color;
				c.a = Mathf.Clamp(fade_answers_time, 0, 1);
				if (n == given_answer && fade_answers_time < -.5f) {
					c.a = 1;
				}
				answers[n].transform.GetChild(0).gameObject.GetComponent<Text>().color = c;
			}

			Color c2 = question.color;
			c2.a = Mathf.Clamp(fade_answers_time, 0, 1);
			question.color = c2;

		}

	}

	void set_question() {
		string[] sLetters = new string[7] {"a", "b", "c", "d", "e", "f", "g"};

		// Only seven question letters exist; past the seventh there is no question, which ends the
		// questionnaire as a missing text does.
		string key = (current_question < sLetters.Length) ? "str_question_" + sLetters[current_question] : null;
		question.text = (key != null) ? _gamedata.get_string(key) : "";
		if (question.text != null && question.text.Length > 0 && !question.text.Equals("----") && !question.text.Equals("no text")) {

			for(int n = 0; n < answers.Length; n++) {
				string s = _gamedata.get_string("str_answer_" + sLetters[current_question] + "_" + (n+1).ToString());
				if (s != null && s.Length > 0 && !s.Equals("----") && !s.Equals("no text")) {
					answers[n].gameObject.SetActive(true);
					answers[n].transform.GetChild(0).gameObject.GetComponent<Text>().text = s;
				}
				else {
					answers[n].gameObject.SetActive(false);
				}
			}

		}
		else {
			question.text = "";
			exit = true;
		}

	}

	/// <summary>
	/// fn[1] is the index of the chosen answer and must be 0 to 6 to pick a letter. Clicks are
	/// ignored after the end, during a white fade, and until the current fade has finished.
	/// </summary>
	public void button_click(int[] fn) {
		if (exit) return;

		if (_gamedata.fade_white > 0) return;

		if (fade_answers_time < 1) return;

		string[] sLetters = new string[7] {"a", "b", "c", "d", "e", "f", "g"};
	

		answers_sequence += sLetters[fn[1]];
		current_question ++;
		


		fade_answers_time = -1;
		given_answer = fn[1];
	}

	



}
