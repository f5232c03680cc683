using UnityEngine;

public class Radio : MonoBehaviour 
{

    private static Radio myInstance;                    // as it is a singleton
    private ObjectPool objectPool;                      // to create music notes
    private Transform myTransform;                      // the radio itself
    public float nextNoteDelay = 0.9f;                  // impose delay between creation of notes  => 0.9s
    public Transform spawnLocation;
    private bool musicIsPlaying;

    public static Radio GetInstance
    {
        get { return myInstance; }
    }

    public bool MusicIsPlaying
    {
        get { return this.musicIsPlaying; }
        set { this.musicIsPlaying = value; }
    }
    /*
     * Register this radio as the scene's instance
     */
	void Awake () 
    {
        myInstance = this;
        myTransform = this.transform;
        this.musicIsPlaying = false;
	}

    // find the required managers
    void Start()
    {
        objectPool = ObjectPool.GetInstance;
    }
	// into dance
    void OnEnable()
    {
        // Notes are requested every nextNoteDelay seconds while enabled; RequestNote itself skips
        // them when music is off.
        this.InvokeRepeating("RequestNote", nextNoteDelay, nextNoteDelay);
    }

    // Request a note to dance to
    private void RequestNote()
    {
        if (musicIsPlaying && objectPool)
        {
            if (spawnLocation) objectPool.CreateMusicNote(spawnLocation.position);
            else objectPool.CreateMusicNote(myTransform.position);
        }
    }

    public void RadioTapped()
    {
        AudioSource music = this.gameObject.GetComponentInChildren<AudioSource>();
        // Tapping toggles: a playing track stops, otherwise it starts only if music is enabled in
        // SoundManager.
        if (music != null && music.isPlaying)
        {
            music.Stop();
            this.MusicIsPlaying = false;
        }
        else if (music != null && SoundManager.GetInstance.GetMusicOn())
        {
            // Are we at the beach?
            if (GameData.GetInstance != null && GameData.GetInstance.levelNameToLoad.Contains(GameValues.beachLevel))
                music.clip = Resources.Load("Sounds/jamaica") as AudioClip;
            else
            {
                // default menu track
                music.clip = Resources.Load("Sounds/menu_song") as AudioClip;
            }
            music.Play();
            this.MusicIsPlaying = true;
        }
    }
}
