/*
 * Runs a free-play piano scene: in hand mode each tap on the background plays the next clip of the
 * current song, animates three characters and spawns a touch effect, and finishing the song
 * triggers a firework celebration. Songs are numbered 1 to 5. init loads the current song's clips
 * into array, and index marks the next clip to play; tapping, auto play and the song switch
 * methods all share index. Auto mode replaces tapping with a waitAuto coroutine that restarts
 * itself and plays the clips back to back on one AudioSource.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

public class PanelPianoFree : MonoBehaviour
{

    public GameObject tree1, tree2;
    public GameObject lihua1, lihua2;
    public GameObject role1, role2, role3;
    public GameObject timer;
    public GameObject touchInstantiate;
    public GameObject fish;
    /// <summary>
    /// These particle emitters are switched on while notes play. They are switched off when role1's
    /// pause timer fires or when auto mode ends.
    /// </summary>
    public GameObject yinfu1, yinfu2, yinfu3;
    bool isPause = false;

	// Use this for initialization
	void Start () {
        AudioManagerScript.getInstance().playEffect(6, true);
        keyMonitor.getInstance().CurrentReceiver = this.gameObject;
       
       
        // init must run before the first tap, since onSong reads array[index].
        init();

        // The fish moves to local x -1.9 over 5 seconds and back, forever. OnStepComplete fires at
        // the end of each leg, and negating the x scale turns the fish to face its new direction;
        // y and z scale are forced to 1.
        fish.transform.DOLocalMoveX(-1.9f, 5.0f).SetLoops(-1, LoopType.Yoyo).OnStepComplete(delegate
        {
            fish.transform.localScale = new Vector3(-fish.transform.localScale.x, 1, 1);
        });

        GameObject.FindGameObjectWithTag("Android").SendMessage("UTAshowTableScreen", "play");
	}

    /// <summary>
    /// Holds the song in play, kept within 1..5 by onNextSong and onBackSong. init reads it to
    /// choose the resource folder and the clip count.
    /// </summary>
    int currentSongNum = 1;
    List<AudioClip> array = new List<AudioClip>();
    playMode playmode = playMode.Hand;
    /// <summary>
    /// Holds the next clip to play. It wraps to 0 after the last clip, and every song switch or
    /// mode change also resets it to 0.
    /// </summary>
    private int index = 0;

    public GameObject buttonPlayAuto;

    /// <summary>
    /// Auto mode plays through this single source. waitAuto swaps its clip, and the source is
    /// destroyed when auto play stops or the song changes.
    /// </summary>
    AudioSource currentAutoPlaySource;

    /// <summary>
    /// Rebuilds array from Resources for currentSongNum by loading clips named 1 to count from
    /// piano/&lt;song&gt;/; for song 2 that is piano/2/1 through piano/2/62. A song number outside
    /// 1..5 leaves count at 0 and the list empty. Callers reset index afterwards, because the old
    /// index may exceed the new song's length.
    /// </summary>
    void init()
    {
        // Clearing first keeps the previous song's clips out of the list.
        array.Clear();
        int count = 0; //小节声音总个数

        if (currentSongNum == 1)
        {
            //获得第一首曲子声音片段
            count = 25;
        }
        else if (currentSongNum == 2)
        {
            count = 62;
        }
        else if (currentSongNum == 3)
        {
            count = 28;
        }
        else if (currentSongNum == 4)
        {
            count = 24;
        }else if (currentSongNum == 5)
        {
            count = 48;
        }
        for (int i = 1; i <= count; i++)
        {
            array.Add((AudioClip)Resources.Load("piano/" + currentSongNum + "/" + i));
        }
    }



	/// <summary>
	/// Plays one note for a tap. It restarts the characters' 0.6 second animation windows, drops a
	/// touch effect at the pointer and plays array[index] on a short-lived AudioSource of its own.
	/// </summary>
	void onSong()
    {

        yinfu1.GetComponent<ParticleEmitter>().emit = true;
        yinfu2.GetComponent<ParticleEmitter>().emit = true;
        yinfu3.GetComponent<ParticleEmitter>().emit = true;
        //有两种情况，注意判断
        //第二种：痴线正在做一个动作，在5为帧的时候停止了，而还有一个else中的动作没有播放
        if (role1.GetComponent<tk2dSpriteAnimator>().Playing)
        {
            if (role1.GetComponent<tk2dSpriteAnimator>().Paused)
            {
                role1.GetComponent<tk2dSpriteAnimator>().Resume();
            }
            StopCoroutine("waitRole1");
            StartCoroutine("waitRole1");
        }
        else
        {//第一种：动作还没有播放
            // The role is not playing yet, so it is started together with its pause timer.
            role1.GetComponent<tk2dSpriteAnimator>().Play();
            StartCoroutine("waitRole1");
        }

        if (role2.GetComponent<tk2dSpriteAnimator>().Playing)
        {
            if (role2.GetComponent<tk2dSpriteAnimator>().Paused)
            {
                role2.GetComponent<tk2dSpriteAnimator>().Resume();
            }
            StopCoroutine("waitRole2");
            StartCoroutine("waitRole2");
        }
        else
        {
            role2.GetComponent<tk2dSpriteAnimator>().Play();
            StartCoroutine("waitRole2");
        }

        if (role3.GetComponent<tk2dSpriteAnimator>().Playing)
        {
            if (role3.GetComponent<tk2dSpriteAnimator>().Paused)
            {
                role3.GetComponent<tk2dSpriteAnimator>().Resume();
            }
            StopCoroutine("waitRole3");
            StartCoroutine("waitRole3");
        }
        else
        {
            role3.GetComponent<tk2dSpriteAnimator>().Play();
            StartCoroutine("waitRole3");
        }
        // Input.mousePosition has z 0, so the converted point lies at the camera's depth; forcing
        // z to 0 puts the effect on the scene plane.
        Vector3 touchPoint = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        touchPoint.z = 0;
        Instantiate(touchInstantiate, touchPoint, transform.localRotation);

        // A fresh AudioSource per note lets consecutive notes overlap instead of cutting each
        // other off. waitToDestroy removes it once its clip has finished.
        AudioSource au = this.gameObject.AddComponent<AudioSource>();
        au.clip = array[index];
        au.Play();
        StartCoroutine(waitToDestroy(au));


        index         = index + 1;

        // After the last clip the song starts again from the first and the celebration runs. For
        // song 1 with 25 clips, the 25th tap plays index 24, index becomes 25, and it resets to 0.
        if (index == array.Count)
        {
            index = 0;
            onCheer();
        }

    }

    /// <summary>
    /// Waits for the clip's full length before removing the component, so the note is not cut
    /// short.
    /// </summary>
    IEnumerator waitToDestroy(AudioSource au)
    {
        yield return new WaitForSeconds(au.clip.length);
        Destroy(au);
    }

    /// <summary>
    /// Celebrates a finished song: the screen is locked, cheer sounds play and both fireworks
    /// replay from their first frame.
    /// </summary>
    private void onCheer()
    {
        LockScreen.getInstance().lockAll();
        AudioManagerScript.getInstance().playCheer();
        AudioManagerScript.getInstance().playPao();
        lihua1.SetActive(true);
        lihua2.SetActive(true);
        lihua1.GetComponent<tk2dSpriteAnimator>().StopAndResetFrame();
        lihua2.GetComponent<tk2dSpriteAnimator>().StopAndResetFrame();
        lihua1.GetComponent<tk2dSpriteAnimator>().Play();
        lihua2.GetComponent<tk2dSpriteAnimator>().Play();
        // The callbacks of this scale tween on timer drive the fade. After a 1 second delay, each
        // update over 2 seconds lowers the fireworks' alpha by 0.02. On completion their color is
        // reset to white and they are hidden, ready for the next celebration.
        timer.transform.DOScale(1, 2f).SetDelay(1).OnUpdate(delegate
        {
            lihua1.GetComponent<tk2dSprite>().color -= new Color(0, 0, 0, 0.02f);//图片逐渐消失
            lihua2.GetComponent<tk2dSprite>().color -= new Color(0, 0, 0, 0.02f);//图片逐渐消失
        }).OnComplete(delegate
        {
            lihua1.GetComponent<tk2dSprite>().color = Color.white;//颜色回复
            lihua2.GetComponent<tk2dSprite>().color = Color.white;//颜色回复
            lihua1.SetActive(false);
            lihua2.SetActive(false);
        });


        // A separate 2 second rotation tween on timer unlocks the screen. It has no delay, so
        // input returns at about 2 seconds while the fade ends at about 3.
        timer.transform.DORotate(Vector3.zero, 2, RotateMode.Fast).OnComplete(delegate
        {
            LockScreen.getInstance().unlockAll();
        });
    }

    /// <summary>
    /// Moves to the next song, wrapping from 5 to 1. In hand mode it only reloads clips. In auto
    /// mode it also stops the running chain and its source, then starts the new song from its first
    /// clip.
    /// </summary>
    void onNextSong()
    {
        AudioManagerScript.getInstance().playEffect(10, true);
        AudioManagerScript.getInstance().onButton();
        if (playmode  == playMode.Hand)
        {
            currentSongNum ++ ;
            if (currentSongNum >= 6)
            {
                currentSongNum = 1;
            }
            // index is reset after init so the next tap starts at the new song's first clip.
            init();
            index = 0;
        }
        else
        {
            buttonPlayAuto.GetComponent<tk2dSprite>().SetSprite("stop");
            currentSongNum++;
            if (currentSongNum >= 6)
            {
                currentSongNum = 1;
            }
            // The old chain is stopped before its source is destroyed, so waitAuto cannot reach a
            // removed source.
            StopCoroutine("waitAuto");
            if (currentAutoPlaySource != null)
                Destroy(currentAutoPlaySource);

            // init has to run before array[index] is read below, so the clip that plays comes from
            // the new song.
            init();
            index = 0;
            AudioSource au = this.gameObject.AddComponent<AudioSource>();
            au.clip = array[index];
            au.Play();
            currentAutoPlaySource = au;
            StartCoroutine("waitAuto", array[index]);
        }
    }

    /// <summary>
    /// Mirrors onNextSong going backwards, wrapping from 1 to 5.
    /// </summary>
    void onBackSong()
    {
        AudioManagerScript.getInstance().playEffect(9, true);
        AudioManagerScript.getInstance().onButton();
        if (playmode == playMode.Hand)
        {
            currentSongNum--;
            if (currentSongNum <= 0)
            {
                currentSongNum = 5;
            }
            init();
            index = 0;
        }
        else
        {
            buttonPlayAuto.GetComponent<tk2dSprite>().SetSprite("stop");
            currentSongNum--;
            if (currentSongNum <= 0)
            {
                currentSongNum = 5;
            }
            StopCoroutine("waitAuto");
            if (currentAutoPlaySource != null)
                Destroy(currentAutoPlaySource);
            init();
            index = 0;
            AudioSource au = this.gameObject.AddComponent<AudioSource>();
            au.clip = array[index];
            au.Play();
            currentAutoPlaySource = au;
            StartCoroutine("waitAuto", array[index]);
        }
    }

    //切换钢琴自动弹奏
    void onPlayMode()
    {

        // Toggles between hand and auto play. Entering auto starts the current song from its first
        // clip. Leaving auto stops the characters, the particles and the audio chain, and returns
        // the button to its play sprite.
        AudioManagerScript.getInstance().onButton();
        if (playmode == playMode.Hand)
        {
            AudioManagerScript.getInstance().playEffect(11, true);
            buttonPlayAuto.GetComponent<tk2dSprite>().SetSprite("stop");
            playmode = playMode.Auto;
            index = 0;
            AudioSource au = this.gameObject.AddComponent<AudioSource>();
            au.clip = array[index];
            au.Play();
            currentAutoPlaySource = au;

            yinfu1.GetComponent<ParticleEmitter>().emit = true;
            yinfu2.GetComponent<ParticleEmitter>().emit = true;
            yinfu3.GetComponent<ParticleEmitter>().emit = true;

            // The tap timers are stopped so that no pending pause freezes a character during auto
            // play. A paused character is resumed; any other is started.
            StopCoroutine("waitRole1");
            StopCoroutine("waitRole2");
            StopCoroutine("waitRole3");

            if (role1.GetComponent<tk2dSpriteAnimator>().Paused)
            {
                role1.GetComponent<tk2dSpriteAnimator>().Resume();
            }
            else
            {
                role1.GetComponent<tk2dSpriteAnimator>().Play();
            }

            if (role2.GetComponent<tk2dSpriteAnimator>().Paused)
            {
                role2.GetComponent<tk2dSpriteAnimator>().Resume();
            }
            else
            {
                role2.GetComponent<tk2dSpriteAnimator>().Play();
            }

            if (role3.GetComponent<tk2dSpriteAnimator>().Paused)
            {
                role3.GetComponent<tk2dSpriteAnimator>().Resume();
            }
            else
            {
                role3.GetComponent<tk2dSpriteAnimator>().Play();
            }
            // The chain is started by name so StopCoroutine("waitAuto") can end it later.
            StartCoroutine("waitAuto", array[index]);
        }
        else
        {
            yinfu1.GetComponent<ParticleEmitter>().emit = false;
            yinfu2.GetComponent<ParticleEmitter>().emit = false;
            yinfu3.GetComponent<ParticleEmitter>().emit = false;

            role1.GetComponent<tk2dSpriteAnimator>().Stop();
            role2.GetComponent<tk2dSpriteAnimator>().Stop();
            role3.GetComponent<tk2dSpriteAnimator>().Stop();

            buttonPlayAuto.GetComponent<tk2dSprite>().SetSprite("play");
            StopCoroutine("waitAuto");
            if (currentAutoPlaySource != null)
                Destroy(currentAutoPlaySource);
            playmode = playMode.Hand;
            // index is reset as well, so the next tap in hand mode starts the song over.
            index = 0;
        }

    }

    
    //进入钢琴理论

    void onKeyBoard()
    {
        AudioManagerScript.getInstance().playEffect(8, true);
        AudioManagerScript.getInstance().onButton();
        Application.LoadLevel("piano");
    }

    /// <summary>
    /// Performs one auto play step. It waits for the current clip to finish, advances index with
    /// wraparound, plays the next clip on the same source and schedules itself again by name,
    /// forming a chain that runs until it is stopped. Unlike onSong, reaching the end does not
    /// trigger the celebration; in song 4's 24 clips, index 23 is followed by index 0.
    /// </summary>
    IEnumerator waitAuto(AudioClip ac)
    {
        yield return new WaitForSeconds(ac.length);
        index++;
        if (index == array.Count)
        {
            index = 0;
        }
        // Reusing currentAutoPlaySource means only one auto note sounds at a time.
        currentAutoPlaySource.clip = array[index];
        currentAutoPlaySource.Play();
        StartCoroutine("waitAuto", array[index]);
    }

    void onMenu()
    {
        AudioManagerScript.getInstance().onButton();
        Application.LoadLevel("home");
    }

    /// <summary>
    /// Escape returns to the home scene through onMenu.
    /// </summary>
    void onKeyCode(KeyCode kc)
    {
        if (kc == KeyCode.Escape)
        {
            onMenu();
        }

    }

    /// <summary>
    /// Serves as role1's pause timer, restarted by each tap. When 0.6 seconds pass without a new
    /// tap it pauses the animation and also stops the note particles, which the timers for role2
    /// and role3 leave alone.
    /// </summary>
    IEnumerator waitRole1()
    {
        yield return new WaitForSeconds(0.6f);
        role1.GetComponent<tk2dSpriteAnimator>().Pause();
        yinfu1.GetComponent<ParticleEmitter>().emit = false;
        yinfu2.GetComponent<ParticleEmitter>().emit = false;
        yinfu3.GetComponent<ParticleEmitter>().emit = false;
    }

    IEnumerator waitRole2()
    {
        yield return new WaitForSeconds(0.6f);
        role2.GetComponent<tk2dSpriteAnimator>().Pause();
    }
    IEnumerator waitRole3()
    {
        yield return new WaitForSeconds(0.6f);
        role3.GetComponent<tk2dSpriteAnimator>().Pause();
    }

    /// <summary>
    /// Shakes tree1 with a short punch rotation. DOKill(true) first completes any running DOTween
    /// on its transform. The TweenRotation component is disabled so it does not fight the punch and
    /// is re-enabled when the punch ends.
    /// </summary>
    void onTree1()
    {
        AudioManagerScript.getInstance().playTree();

        tree1.transform.DOKill(true);
        tree1.GetComponent<TweenRotation>().enabled = false;
        tree1.transform.DOPunchRotation(new Vector3(0, 0, 3), 0.5f, 10, 1).OnComplete(delegate
        {
            tree1.GetComponent<TweenRotation>().enabled = true;
        });
    }

    /// <summary>
    /// Applies the same punch to tree2 without stopping other tweens or a TweenRotation. The
    /// completion callback is empty.
    /// </summary>
    void onTree2()
    {
        AudioManagerScript.getInstance().playTree();
        tree2.transform.DOPunchRotation(new Vector3(0, 0, 3), 0.5f, 10, 1).OnComplete(delegate
        {

        });
    }

    /// <summary>
    /// Plays role2's smile clip from frame 1 and stops its tap timer, so the character is not
    /// paused mid-smile.
    /// </summary>
    void onRole2()
    {
        AudioManagerScript.getInstance().playSmile();

        if (role2.GetComponent<tk2dSpriteAnimator>().Playing)
        {
            StopCoroutine("waitRole2");
            if (role2.GetComponent<tk2dSpriteAnimator>().Paused)
            {
                role2.GetComponent<tk2dSpriteAnimator>().Resume();
                role2.GetComponent<tk2dSpriteAnimator>().PlayFromFrame("smile", 1);
            }
            else
            {
                role2.GetComponent<tk2dSpriteAnimator>().PlayFromFrame("smile", 1);
            }
        }
        else
        {
            role2.GetComponent<tk2dSpriteAnimator>().PlayFromFrame("smile", 1);
        }
        // Removing the handler before adding it keeps exactly one subscription, so repeated calls
        // do not run onAnimationCompleted several times.
        role2.GetComponent<tk2dSpriteAnimator>().AnimationCompleted -= onAnimationCompleted;
        role2.GetComponent<tk2dSpriteAnimator>().AnimationCompleted += new System.Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip>(onAnimationCompleted);

    }

    /// <summary>
    /// Runs when a role2 clip completes. In hand mode the character returns to the normal clip but
    /// is paused on sprite 10001 as a resting pose. In auto mode the normal clip keeps playing.
    /// </summary>
    void onAnimationCompleted(tk2dSpriteAnimator an, tk2dSpriteAnimationClip ac)
    {
        if (playmode == playMode.Hand)
        {

            an.GetComponent<tk2dSpriteAnimator>().PlayFromFrame("normal", 1);
            an.GetComponent<tk2dSpriteAnimator>().Pause();
            an.GetComponent<tk2dSprite>().SetSprite("10001");
        }
        else
        {
            an.GetComponent<tk2dSpriteAnimator>().PlayFromFrame("normal", 1);
        }
    }

    void Update()
    {
        // Taps are only read in hand mode; auto mode ignores the pointer.
        if (!isPause && playmode == playMode.Hand && Input.GetMouseButtonDown(0))
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition); //射出射线切换到3d
            RaycastHit hit;   //射线碰撞对象
            // Physics.Raycast only hits 3D colliders, so tappable objects need one. They are told
            // apart by name.
            if (Physics.Raycast(ray, out hit))
            {        //判断射线是否撞击对象，如果撞击则反回true  并且赋给hit
                GameObject colliderObj = hit.collider.gameObject;  //获取碰撞器
                if (colliderObj.name.Equals("bg"))
                {
                  
                    onSong();
                }
                else if (colliderObj.name.Equals("role2"))
                {

                }else if(colliderObj.name.Equals("fish"))
                {
                    AudioManagerScript.getInstance().playFish();
                    // Restarts the animation on the fish's shuizhu child from frame 91.
                    fish.transform.FindChild("shuizhu").gameObject.GetComponent<tk2dSpriteAnimator>().PlayFromFrame(91);
                }
            }
            else
            {

            }
        }

	}

    

}
