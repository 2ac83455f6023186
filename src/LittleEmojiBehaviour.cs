/*
 * Drives one wandering character that walks between random points on a NavMesh2D path and
 * sometimes asks the shared GameMainLoop for a letter. Update starts a walk or a letter roll only
 * while its isMove or isLetter flag is clear, and the StartMove, WaitMove and WaitNextLetter
 * coroutines clear those flags again after random pauses. Asking or finishing the character stops
 * both cycles.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class LittleEmojiBehaviour : MonoBehaviour
{
    public Transform m_headImg;
    public Transform m_heartImg;
    public Transform m_letterImg;

    public float m_speed;

    public string m_id;
    public int m_writeRate;

    public Letter m_letter;

    private Vector2 targetPos;

    private bool isMove;

    private bool isLetter;

    public bool haveLetter;
    public bool isAsk;

    public bool isFinish;

    private List<Vector2> path;

    private GameMainLoop m_loop;

    public Animator m_ani;
    void Awake()
    {
        targetPos = Vector2.zero;
        isMove = false;
        path = new List<Vector2>();
        m_speed = 0;
        isLetter = false;
        haveLetter = false;
        isAsk = false;
        m_loop = null;
        m_letterImg.gameObject.SetActive(haveLetter);
        isFinish = false;
        m_heartImg.gameObject.SetActive(false);
    }

    void Start()
    {
        // The loop is looked up by the object name "GameLoop"; m_loop stays null until this runs.
        m_loop = GameObject.Find("GameLoop").GetComponent<GameMainLoop>();
        InitCharacter();
    }


    void Update()
    {
        if (!isAsk && !isFinish)
        {
            if (!isMove)
            {
                StartCoroutine(StartMove());
            }

            if (!isLetter && !haveLetter)
            {
                isLetter = true;
                // Random.Range(0, 101) gives 0–100, so a write rate of 30 passes with 31 of 101
                // rolls; IsCanWriteLetter is only called after the roll passes.
                if (m_writeRate >= Random.Range(0, 101) && m_loop.IsCanWriteLetter())
                {
                    print(m_id + "想写信");
                    m_letter = m_loop.CreateLetter(transform);
                    if (m_letter != null)
                    {
                        haveLetter = true;
                        m_letterImg.gameObject.SetActive(haveLetter);
                    }
                    else
                    {
                        // No recipient: hand back the slot that IsCanWriteLetter took.
                        m_loop.nowLetter--;
                    }
                }

                // The 5–10 s cooldown starts whether or not the roll succeeded.
                StartCoroutine(WaitNextLetter());
            }


        }


    }


    void InitCharacter()
    {
        name = "LittleEmoji:" + m_id;
        m_speed = Random.Range(2f,5f);
        string fileName = m_id;
        m_headImg.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("head/" + fileName);
        // The integer overload excludes the maximum, so rates run from 5 to 79.
        m_writeRate = Random.Range(5,80);
    }

    public void AskEmoji()
    {
        if(isFinish)return;
        m_loop.nowAskEmoji = gameObject;
        m_loop.LetterUIContronl(true);
        isAsk = true;
        // Emptying the path makes StartMove's walking loop end on its next frame.
        path.Clear();
    }

    public void GiveLetter()
    {
        // The haveLetter check keeps the counter from dropping twice when LifeFinish calls this
        // after a delivery.
        if(haveLetter)m_loop.nowLetter--;
        haveLetter = false;
        isLetter = false;
        m_letter = null;
        m_letterImg.gameObject.SetActive(false);
    }

    public void LifeFinish()
    {
        isFinish = true;
        GiveLetter();
        m_heartImg.gameObject.SetActive(true);
        Debug.Log("Thank you");
    }

    IEnumerator StartMove()
    {
        isMove = true;
        m_ani.SetBool("iswalk",true);
        // Random targets in x −7..39, y −1..27 are retried within this frame until one yields a
        // non-empty path.
        while (true){
            targetPos = new Vector2(Random.Range(-7f,39f),Random.Range(-1f,27f));
            path = NavMesh2D.GetSmoothedPath(transform.position,targetPos);
            if (path.Count > 0)
                {
                    break;
                }
        }
            
        while (path != null && path.Count > 0)
        {
            // The sprite faces left while the next waypoint lies to its left.
            m_ani.GetComponent<SpriteRenderer>().flipX = transform.position.x > path[0].x;
            transform.position = Vector2.MoveTowards(transform.position, path[0], m_speed * Time.deltaTime);
            if (Vector2.Distance(transform.position,path[0]) < 0.01f)
            {
                path.RemoveAt(0);
            }
            yield return new WaitForEndOfFrame();
        }
        // WaitMove keeps isMove set for a 3–7 s rest before Update can start another walk.
        StartCoroutine(WaitMove());
        m_ani.SetBool("iswalk",false);
    }

    IEnumerator WaitMove()
    {
        float time = Random.Range(3f,7f);
        yield return new WaitForSeconds(time);     
        isMove = false;
    }

    IEnumerator WaitNextLetter()
    {
        float time = Random.Range(5f,10f);
        yield return new WaitForSeconds(time);
        isLetter = false;
    }
}
