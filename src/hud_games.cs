/*
 * Keeps this panel at y = -300 until one of three save slots stores a time above 120. It then
 * slides up to y = 0, easing with SmoothDamp at up to 500 units per second.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Security.Cryptography;

public class hud_games : MonoBehaviour {
    private game_data _gamedata;
    private float dmp;
    private float ypos = -300;

    void Start () {
        _gamedata=game_data.Instance();
        ypos = -300;
    }

    void Update () {
        float pt = 0;
        for(int i=0;i<3;i++) {
            // Each read also writes play_time_in_seconds, which ends holding slot 2's time while
            // pt keeps the largest.
            float pp = _gamedata.play_time_in_seconds = _gamedata.get_save_wrapper().GetFloat(game_data.ST_TIME,i);
            if(pp > pt) {
                pt = pp;
            }
        }
        if(pt > 120) {
            ypos = Mathf.SmoothDamp(ypos,0,ref dmp, 0.5f, 500);
        }
        else {
            ypos = Mathf.SmoothDamp(ypos,-300,ref dmp, 0.5f, 500);
        }
        RectTransform rt = gameObject.GetComponent<RectTransform>();
        rt.anchoredPosition = new Vector2(0,ypos);
    }
}
