/*
 * Runs one timed round in which emoji characters spawn at five fixed points, the hero takes
 * letters from them and delivers each letter to the emoji it is addressed to, and the round ends
 * after a 300-second countdown. Once nowAskEmoji is set, LetterUIContronl(true) opens the letter
 * panel and rebinds its two buttons to that emoji. A letter's m_to ID drives both the target
 * portrait shown in changeTarget and the delivery check. Each delivery removes the recipient, may
 * spawn replacements and raises the delivered count shown on the end screen.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Events;

public class GameMainLoop : MonoBehaviour
{
    public GameObject emojiProfeb;
    /// <summary>
    /// Letter slots already granted by IsCanWriteLetter, checked against maxLetter.
    /// </summary>
    public int nowLetter;
    public int maxLetter = 5;
    public GameObject nowAskEmoji;
    public GameObject LetterUI;
    public GameObject CButton;
    public GameObject DButton;
    public Image target;
    public Text text;
    public Text transText;
    /// <summary>
    /// Successful deliveries, shown in transText and on the end screen.
    /// </summary>
    private int transnum;
    /// <summary>
    /// Live emoji objects; the size is capped at 50 so GetID can always find a free ID from 1 to
    /// 50.
    /// </summary>
    List<GameObject> emojiLis;
    List<Letter> exsitLetter;
    HeroBehaviour hero;
    /// <summary>
    /// Seconds left in the round; TimeCountdown lowers it by one each scaled second.
    /// </summary>
    private int countdown;
    public Text CountText;
    public Text EndText;
    public Image EndImage;

    private void Awake()
    {
        emojiLis = new List<GameObject>();
        exsitLetter = new List<Letter>();
        nowLetter = 0;
        // With false the panel is only hidden and the nowAskEmoji branch is skipped, so
        // nowAskEmoji need not be set yet.
        LetterUIContronl(false);
        nowAskEmoji = null;
    }
    void Start()
    {
        // The bound is re-drawn (10 to 14) on every check, so the loop stops at the first draw
        // that is not above a, and the spawn count varies.
        for (int a=0;a<Random.Range(10,15);a++)
        {
            CreateLittleEmoji();
        }
        hero = GameObject.Find("Hero").GetComponent<HeroBehaviour>();
        changeTarget(null);

        transnum = 0;
        transText.text = transnum.ToString();
        countdown = 300;
        CountText.text = countdown.ToString();
        StartCoroutine(TimeCountdown());
    }
    void Update()
    {
    }

    void CreateLittleEmoji()
    {
        // Holding at most 50 emojis keeps GetID's search loop finite, because only IDs 1 to 50
        // exist.
        if (emojiLis.Count > 49)
            return;
        string id = GetID();
        Vector3 pos = Vector3.zero;
        // The integer Random.Range excludes its upper bound, so cases 0 to 4 each pick one of five
        // spawn points.
        switch (Random.Range(0,5))
        {
            case 0: pos = new Vector3(-6, -1.6f);break;
            case 1: pos = new Vector3(1.6f,19); break;
            case 2: pos = new Vector3(22,17); break;
            case 3: pos = new Vector3(32,5); break;
            case 4: pos = new Vector3(12,0); break;
        }
        var emoji = Instantiate(emojiProfeb,pos,Quaternion.identity);
        emojiLis.Add(emoji);
        emoji.GetComponent<LittleEmojiBehaviour>().m_id = id;
    }

    public bool IsCanWriteLetter()
    {
        // Each true result uses up a slot: with maxLetter 5, the first five calls return true and
        // the sixth returns false.
        if(nowLetter<maxLetter)
        {
            nowLetter++;
            return true;
        }
        else
            return false;
    }

    /// <summary>
    /// The recipient is drawn at random from emojis other than the sender that have not finished;
    /// the sender is found by its m_id.
    /// </summary>
    public Letter CreateLetter(Transform from)
    {
        string fromid=from.GetComponent<LittleEmojiBehaviour>().m_id;
        string toid = "";
        List<LittleEmojiBehaviour> choices = new List<LittleEmojiBehaviour>();
        foreach (var item in emojiLis)
        {
            var leb = item.GetComponent<LittleEmojiBehaviour>();
            if(leb.m_id!=fromid&&!leb.isFinish)
            {
                choices.Add(leb);
            }
        }
        if(choices.Count>0)
        {
            var leb = choices[Random.Range(0,choices.Count)];
            toid = leb.m_id;
            Letter letter = new Letter(fromid,toid,"");
            exsitLetter.Add(letter);
            return letter;
        }
        // Null when no other unfinished emoji exists, for example when the sender is the only one
        // left.
        return null;
    }
    public void LetterUIContronl(bool flag)
    {
        LetterUI.SetActive(flag);
        // Closing the panel clears isAsk on every emoji, not only the one that was asked.
        if (!flag)
        {
            foreach (var item in emojiLis)
            {
                item.GetComponent<LittleEmojiBehaviour>().isAsk = false;
            }
        }
        if(flag)
        {
            text.text = "";
            // Opening requires nowAskEmoji to be set; both handlers capture this leb, so they act
            // on the emoji asked at this opening.
            LittleEmojiBehaviour leb = nowAskEmoji.GetComponent<LittleEmojiBehaviour>();
            // Old listeners are removed first, or each opening would stack another handler bound
            // to an earlier emoji.
            CButton.GetComponent<Button>().onClick.RemoveAllListeners();
            CButton.GetComponent<Button>().onClick.AddListener(() =>
            {
                if(leb.haveLetter)
                {
                    // The hero holds at most one letter at a time.
                    if(hero.m_letter==null)
                    {
                        hero.m_letter = leb.m_letter;
                        leb.GiveLetter();
                        changeTarget(hero.m_letter);
                    }
                    else
                    {
                        Debug.Log("You have one letter already");
                        text.text = "You have one letter already";
                    }
                }
                else
                {
                    Debug.Log("I don't have any letter");
                    text.text = "I don't have any letter";
                }
            });
            DButton.GetComponent<Button>().onClick.RemoveAllListeners();
            DButton.GetComponent<Button>().onClick.AddListener(() =>
            {
                if(hero.m_letter==null)
                {
                    Debug.Log("You don't have any letter to me");
                    text.text = "You don't have any letter to me";
                }
                else
                {
                    // A delivery counts only when the held letter's m_to matches this emoji's ID.
                    if (hero.m_letter.m_to==leb.m_id)
                    {
                        leb.LifeFinish();
                        // Runs while the recipient is still in emojiLis, so every emoji holding a
                        // letter to it is handled.
                        DeleteFinishLetter(leb.m_id);
                        hero.m_letter = null;
                        changeTarget(null);
                        // Removing the recipient before spawning frees both a slot under the 50
                        // cap and its ID for reuse by GetID.
                        emojiLis.Remove(leb.gameObject);
                        // Zero to four replacements are spawned.
                        int num = Random.Range(0, 5);
                        for(int a=0;a<num;a++)
                        {
                            CreateLittleEmoji();
                        }
                        string t = "";
                        // Cases 0 to 14 pick one of fifteen thank-you lines.
                        switch (Random.Range(0, 15))
                        {
                            case 0:t="Love this thing, never humble.";break;
                            case 1:t="You are always in your mind is so beautiful.";break;
                            case 2:t="I think I have a crush on you for a long time.";break;
                            case 3:t="Meet, not hate late, early is hate.";break;
                            case 4:t="Did meet, the total is better than never to meet.";break;
                            case 5:t="For you, no matter rain or shine round, also the same.";break;
                            case 6:t="Love you, hide in my heart, warm in your heart!";break;
                            case 7:t="Even if it is the end of the world, I will love you.";break;
                            case 8:t="You don't love me, I will protect you for my whole life.";break;
                            case 9:t="I'd like to change into the wind, the tender will be surrounded by you.";break;
                            case 10:t="Waiting for you to determine your own heart, and then come to me.";break;
                            case 11:t="My cat is skin, can you help me to mind.";break;
                            case 12:t="If I met you, I will hold you tight.";break;
                            case 13:t="Since want to love, don't be afraid of thin, don't be afraid of being let down.";break;
                            case 14:t="Think about it and I see the sun rising and sunset joy.";break;
                        }
                        text.text = "Thank you\n" + t;
                        transnum++;
                        transText.text = transnum.ToString();
                    }
                    else
                    {
                        Debug.Log("Your letter was wrongly delivered");
                        text.text = "Your letter was wrongly delivered";
                    }
                }
            });
        }
    }
    public void LetterUIButton(bool flag)
    {
        CButton.SetActive(flag);
    }

    /// <summary>
    /// A null letter clears the portrait; otherwise the portrait shows the head sprite of the emoji
    /// whose m_id equals the letter's m_to.
    /// </summary>
    void changeTarget(Letter letter)
    {
        if (letter==null)
        {
            target.sprite = null;
        }
        else
        {
            LittleEmojiBehaviour leb=null;
            foreach (var item in emojiLis)
            {
                if(item.GetComponent<LittleEmojiBehaviour>().m_id==letter.m_to)
                {
                    leb = item.GetComponent<LittleEmojiBehaviour>();
                    break;
                }
            }
            target.sprite = leb.m_headImg.GetComponent<SpriteRenderer>().sprite;
        }
    }

    /// <summary>
    /// Calls GiveLetter on every emoji still holding a letter addressed to id, the same step used
    /// when the hero takes a letter.
    /// </summary>
    public void DeleteFinishLetter(string id)
    {
        foreach (var item in emojiLis)
        {
            var leb = item.GetComponent<LittleEmojiBehaviour>();
            if(leb.m_letter!=null&&leb.m_letter.m_to==id)
            leb.GiveLetter();
        }
    }
    /// <summary>
    /// Draws IDs 1 to 50 as strings until one is not used by any emoji in emojiLis.
    /// </summary>
    string GetID()
    {
        string id = "";
        while(true)
        {
            id = Random.Range(1, 51).ToString();
            bool flag = false;
            foreach (var item in emojiLis)
            {
                if (item.GetComponent<LittleEmojiBehaviour>().m_id == id)
                {
                    flag = true;
                    break;
                }
            }
            if (!flag)
                break;
        }
        return id;
    }
    /// <summary>
    /// WaitForSeconds uses scaled time, so Time.timeScale changes how fast the 300 seconds run out;
    /// at zero the end panel opens and the loop stops.
    /// </summary>
    IEnumerator TimeCountdown()
    {
        while(true)
        {
            yield return new WaitForSeconds(1);
            countdown--;
            CountText.text = countdown.ToString();
            if(countdown<=0)
            {
                EndImage.gameObject.SetActive(true);
                EndText.text = "You transmited the number of love letters:" + transnum+"\n Thank you for playing, click to play again";
                break;
            }
        }
    }

    /// <summary>
    /// Reloads scene 0, so Awake and Start reset all state for a new round.
    /// </summary>
    public void PlayAgain()
    {
        SceneManager.LoadScene(0);
    }
}
