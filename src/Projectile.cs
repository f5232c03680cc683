using UnityEngine;
using System.Collections.Generic;
using System;

/*
 * Projectile fired from  Mechanical  arm. Determines what happens when projectile hits things.
 */
public class Projectile : ProjectileBase
{
    /// <summary>
    /// Lifecycle of a pooled projectile: InPool after Awake and Kill, Idle after Activate, Flying
    /// after Launch, HitFloor on touching the floor or counter, Melting once it has slowed there.
    /// </summary>
    public enum ProjectileState
    {
        InHud,
        InPool,
        Idle,
        Flying,
        HitFloor,
        Melting
    }

    /// <summary>
    /// A crack hit scores this times the type's points multiplier (see HitCrack).
    /// </summary>
    private const int BUTT_CRACK_SCORE = 1;
    /// <summary>
    /// Crossing this Z while flying counts the window achievement once per shot, guarded by
    /// flewOutsideWindow.
    /// </summary>
    private const float OUT_WINDOW_Z = 83;  // weird value based off max Z of boxCollider AND playing surface

    /* 
     * Common variables used here.
     */
    public AudioClip projectileSound;                       // projecile making contact with basket or floor

    private Transform myTransform;              // transform of projectile
    private Rigidbody myRigidbody;
    private SphereCollider mySphereCollider;
    private BoxCollider myBoxCollider;

    private Transform poolTransform;                // transform of object pool, keeps manager names in one place

    private bool fadingOut = false;                 // is the projectile currently fading out
    private float fadeStartTime = 0f;               // when did the projectile start fading out

    private ObjectPool objectPool;                  // common ObjectPool for highlights and the spawning of fading puddles
    private GameHandler gameHandler;                // common gameHandler to update the score
    private GameData gameData;                      // to update the shots taken stat
    private Launcher launcher;
    private PlumberController characterController;

    private bool wasRimShot = false;

    // all the variables needed to keep track of bodysurfing
    private float maxZforSurf;                      // where was igralec standing
    private bool hitFloor = false;                  // has the projectile hit the floor
    private bool hitCharacter = false;
    private float timeOnRim;                        // how long the projectile has been on the rim
    public bool hitPlumber = false;
    private bool shotMissedCalled = false;

    /// <summary>
    /// When true, Kill destroys the object instead of deactivating it for reuse.
    /// </summary>
    private bool destroyWhenDone = false;           // should the object pool destroy this object when kill is called
    public SetState setState;                       // the scene manager giving challenges. used to update amount pegs left

    private bool hitHandFirst;
    private bool startedAtTopOfBack;
    private bool isCheckingBodySurfConditions;
    private bool hitAnythingBeforeCrack;
    private bool hitSniperBoundary;
    private bool hitDuck;
    private bool flewOutsideWindow;        // has the projectile flown outside of the window

    private Vector3 backWindForce = new Vector3(0, 0, -100);    // the force to speed up the projectile
    private float startBackWindAtZ = 56;                        // when projectile gets past this point back wind is applied
    private float shouldersStartAtWindAtZ = 60;                 // the ball is pushed in two different directions at some point
    private float startBackWindAtY = 9;

    public Vector3 neckWindLeftForce = new Vector3(-200, 0, 100);
    public Vector3 neckWindRightForce = new Vector3(200, 0, 100);
    public float startNeckWindAtZ = 65;
    public float neckCenterAtX = 0.5f;                          // where does the ball start wind to the right
    public float neckWidth = 10;                                // how wide is the windstream on the back of neck

    public float fadeOutTime = 1f;
    public ProjectileState myState = ProjectileState.InPool;
    public int rotateSpeed = 15;                     // spin of the ball
    public float killTimeout = 4f;
    private Renderer myRenderer;
    private GameObject[] children;


    public Transform MyTransform
    {
      get
      {
        return myTransform;
      }

      set
      {
        myTransform = value;
      }
    }

    public Rigidbody MyRigidbody
    {
      get
      {
        return myRigidbody;
      }

      set
      {
        myRigidbody = value;
      }
    }

    public Transform PoolTransform
    {
      get
      {
        return poolTransform;
      }

      set
      {
        poolTransform = value;
      }
    }

    public bool DestroyWhenDone
    {
        get
        {
            return this.destroyWhenDone;
        }

        set
        {
            this.destroyWhenDone = value;
        }
    }

/*
     * collect common variables in all projectiles.
     */
    void Awake()
    {
      // A fresh instance counts as pooled until Activate moves it to Idle.
      myState = ProjectileState.InPool;
      myTransform = this.transform;
      myRigidbody = this.rigidbody;
      myBoxCollider = GetComponent<BoxCollider>();
      // Colliders may sit on a child instead of the root, so both places are searched.
      if (!myBoxCollider) myBoxCollider = GetComponentInChildren<BoxCollider>();
      mySphereCollider = GetComponent<SphereCollider>();
      if (!mySphereCollider) mySphereCollider = GetComponentInChildren<SphereCollider>();

      // not active and subscribing to OnTriggerExit
      if (myBoxCollider && myBoxCollider.enabled) myBoxCollider.enabled = false;
      if (mySphereCollider && mySphereCollider.enabled) mySphereCollider.enabled = false;

      hitFloor = false;

      // Fixed downward push; it only takes effect while constantForce is enabled, which Launch
      // does and Kill undoes.
      if (constantForce.force.y != -10000)
        constantForce.force = new Vector3(0f, -10000f, 0f);

      if (constantForce.enabled)
        constantForce.enabled = false;

      // Peanuts keep their mesh on a child, so the root renderer would not be the visible one.
      if( projectileType != ProjectileType.Peanut )
        myRenderer = renderer;
      else if( projectileType == ProjectileType.Peanut )
        myRenderer = GetComponentInChildren<Renderer>();

      destroyWhenDone = false;

      // Duplicate children are skipped; the array is built from the list so its length matches
      // exactly.
      List<GameObject> childrenList = new List<GameObject>();
      foreach (Transform childTransform in transform)
      {
        if (!childrenList.Contains(childTransform.gameObject))
        {
          childrenList.Add(childTransform.gameObject);
        }
      }

      children = new GameObject[childrenList.Count];

      for (int i = 0; i < childrenList.Count; i++)
      {
        children[i] = childrenList[i];
      }
    }

    /*
     * Determine Max Z point to self surf, and initialize managers.
     */
    private void Start()
    {
        constantForce.enabled = false;
        objectPool = ObjectPool.GetInstance;
        gameHandler = GameHandler.GetInstance;
        launcher = Launcher.GetInstance;
        gameData = GameData.GetInstance;
        characterController = PlumberController.instance;

        // Falls back to the female threshold when GameData is missing.
        if (gameData != null && gameData.currentModel == Outfit.CharacterModel.MalePlumber)
        {
            maxZforSurf = GameValues.maxZRequiredForSurfMale;
        }
        else
        {
            maxZforSurf = GameValues.maxZRequiredForSurfFemale;
        }
    }

    /*
     * If object is flying, rotate it along z axis. If fadingOut color the projectile.
     */
    private void Update()
    {
        switch (myState)
        {
            case ProjectileState.Idle:
                this.myTransform.Rotate(Vector3.up * 40 * Time.deltaTime);
                // While idle the projectile is pinned to the launcher spawn point every frame, so
                // physics cannot move it.
                this.myTransform.position = launcher.projectileSpawn.position;
                break;
            case ProjectileState.Flying:
                // Back wind only acts above Y 9 and between Z 56 and 65; past Z 60 it always
                // applies, between 56 and 60 only while the ball still moves forward (velocity z
                // above 0).
                if (this.myTransform.position.y > startBackWindAtY)
                {
                    if (this.myTransform.position.z > startBackWindAtZ)
                    {
                        if (this.myTransform.position.z < startNeckWindAtZ)
                        {
                            if (this.myTransform.position.z > shouldersStartAtWindAtZ)
                            {
                                this.myRigidbody.AddForce(backWindForce, ForceMode.Acceleration);
                            }
                            else if (this.myRigidbody.velocity.z > 0)
                            {
                                this.myRigidbody.AddForce(backWindForce, ForceMode.Acceleration);
                            }
                        }
                    }

                }

                if( this.myTransform.position.z > OUT_WINDOW_Z && flewOutsideWindow == false ) {
                    this.flewOutsideWindow = true;
                    Achievements.GetInstance().IncrementAchievementCount( Achievements.window100, -1);
                    if (SessionMHandler.Instance != null)
                    {
                        SessionMHandler.Instance.LogAction("outWindow");
                    }
                }
                
                break;
            case ProjectileState.HitFloor:
                // start melting only after the ball has slowed down
                if (this.myRigidbody.velocity.magnitude < 0.5f)
                    this.myState = ProjectileState.Melting;
                break;  
            case ProjectileState.Melting:
                if( projectileType == ProjectileType.IceCube )
                {
                    // The puddle is made once per launch; puddleCreated is cleared again by Launch
                    // and Kill.
                    if (!puddleCreated)
                    {
                        objectPool.CreatePuddle(new Vector3(myTransform.position.x, myTransform.position.y - (myTransform.localScale.y / 2), myTransform.position.z));
                        puddleCreated = true;

                        if (myBoxCollider && myBoxCollider.enabled) myBoxCollider.enabled = false;
                        if (mySphereCollider && mySphereCollider.enabled) mySphereCollider.enabled = false;

                        // Kinematic with no gravity so the cube can be lowered by hand into the
                        // floor without physics pushing back.
                        myRigidbody.isKinematic = true;
                        myRigidbody.useGravity = false;
                    }

                    // Sinks 0.3 units per second; e.g. at 60 fps that is 0.005 per frame.
                    myTransform.position = new Vector3(myTransform.position.x, myTransform.position.y - (Time.deltaTime * 0.3f), myTransform.position.z);
                }
                
                break;
            default:
                break;
        }
        

        // fade out the projectile
        if (fadingOut == true)
            myRenderer.material.color = Color.white - Color.black * (Mathf.Clamp01((Time.time - fadeStartTime) / fadeOutTime));
    }
    
    /*
     * Slow the projectile down just before it hits something
     */
    void FixedUpdate()
    {
        switch (myState)
        {
            case ProjectileState.Flying:
                // raycast ahead to determine if a hit is about to occur.
                RaycastHit hit;
                // Looks 2.7 units ahead along the velocity; trigger colliders such as the sniper
                // lines are ignored, and hitCharacter limits the slow-down to once per launch.
                if( hitCharacter == false && Physics.Raycast(myTransform.position, (Vector3.Normalize(myTransform.rigidbody.velocity) ), out hit, 2.7f ) && !hit.collider.isTrigger )
                {
                    // You can't just assume that the hit wa on the character because projectiles  can be shot really fast.
                    if(projectileType == ProjectileType.BouncyBall)
                        myRigidbody.velocity = (myRigidbody.velocity * 0.2f);
                    else myRigidbody.velocity = (myRigidbody.velocity * 0.4f);
                    hitCharacter = true;
                }
                break;
            default:
                break;
        }
    }

    /*
     * Ensure objectPool is instantiated.
     */
    private ObjectPool GetObjectPool()
    {
        // Falls back to a scene search when the singleton was not ready in Start.
        if (objectPool == null) objectPool = FindObjectOfType(typeof(ObjectPool)) as ObjectPool;
        return objectPool;
    }
    public void Activate(Transform trans)
    {
        if (GetObjectPool() != null)
        {
            if (GetObjectPool().projectileMaterial != null)
            {
                this.gameObject.renderer.sharedMaterial = objectPool.projectileMaterial;
            }
        }
        // cancel all invokes as current values are invalid.
        this.CheckInvokeAndCancel("Kill");
        // Pending Kill or FadeOut from the previous use would otherwise remove the reused
        // projectile.
        this.CheckInvokeAndCancel("FadeOut");
        fadingOut = false;
        this.hitPlumber = false;
        shotMissedCalled = false;
        flewOutsideWindow = false;

        myTransform.position = trans.position;
        myTransform.rotation = Quaternion.identity;

        if (myRenderer)
        {
            myRenderer.material.color = Color.white;
        }

        // Activation comes after repositioning so the object never shows at its pool spot.
        this.gameObject.SetActiveRecursively(true);
        myState = ProjectileState.Idle;
    }

    private bool puddleCreated = false;
    public void Launch()
    {
        // activate collider for specified proejctile type.
        if (projectileType == ProjectileType.IceCube || projectileType == ProjectileType.BottleCap
        || projectileType == ProjectileType.SeaShell || projectileType == ProjectileType.Nut
        || projectileType == ProjectileType.Quarter || projectileType == ProjectileType.CheesePuff
        || projectileType == ProjectileType.Loonie  || projectileType == ProjectileType.MiniDonut
        || projectileType == ProjectileType.Creamer || projectileType == ProjectileType.Peanut
        || projectileType == ProjectileType.Strawberry
        )
        {
            // These types enable both colliders in flight; all others use the box collider, or the
            // sphere only if there is no box.
            if (myBoxCollider) { myBoxCollider.enabled = true; }
            if (mySphereCollider) { mySphereCollider.enabled = true; }
        }
        else
        {
            if (myBoxCollider) { myBoxCollider.enabled = true; }
            else if (mySphereCollider) { mySphereCollider.enabled = true; }
        }
        hitDuck = false;
        hitHandFirst = false;
        hitCharacter = false;
        flewOutsideWindow = false;
        wasRimShot = false;
        timeOnRim = 0;
        hitAnythingBeforeCrack = false;
        hitSniperBoundary = false;
        startedAtTopOfBack = false;
        puddleCreated = false;
        myState = ProjectileState.Flying;
        myRigidbody.useGravity = true;
        myRigidbody.isKinematic = false;
        constantForce.torque = new Vector3(UnityEngine.Random.Range(-1000, 1000),
                                           UnityEngine.Random.Range(-1000, 1000),
                                           UnityEngine.Random.Range(-1000, 1000));
        constantForce.enabled = true;

        // This refresh only runs when a controller was already found, so a null from Start stays
        // null.
        if (characterController != null) characterController = PlumberController.instance;
        if (characterController != null) characterController.ProjectileLaunched();
    }

    /*
     * To identify if a projectile has hit the butt crack.
     */
    public void HitCrack()
    {
        // figure out how long we were on the rim
        this.EndRimJobTimer();

        // set character controller to butt crack hit and send update to shot taken results
        characterController.CrackHit();

        // score crack tracking stats
        if (!hitAnythingBeforeCrack)
        {
            // Swoosh  off side boundary
            StatsTracking.swoosh++;
            // A crack hit can earn several bonuses at once; each check below is independent.
            objectPool.CreatePopupText(GameValues.CRACK_IN_ONE);
        }

        if (!hitSniperBoundary)
        {
            // Sniper inside the boundaries of the sniper tracking lines
            StatsTracking.sniper++;
            objectPool.CreatePopupText(GameValues.SNIPER);
            Achievements.GetInstance().IncrementAchievementCount(Achievements.sniper1000, -1);
        }

        if (this.wasRimShot)
        {
            // Rim  rider tracking stats
            StatsTracking.rim++;
            objectPool.CreatePopupText(GameValues.RIM_SHOT);
            Achievements.GetInstance().IncrementAchievementCount(Achievements.rim100, -1);
        }

        if (this.hitHandFirst)
        {
            // Trick shot for hitting right  hand first
            StatsTracking.trick++;
            objectPool.CreatePopupText(GameValues.TRICK_SHOT);
        }

        if (this.hitDuck)
        {
            // Duck  hunt bonus for hitting the duck
            objectPool.CreatePopupText(GameValues.DUCK_HUNT);
        }

        if (this.startedAtTopOfBack)
        {
            // Crack  back surfung
            StatsTracking.spine++;
            objectPool.CreatePopupText(GameValues.BODY_SURFING);
            Achievements.GetInstance().IncrementAchievementCount(Achievements.spine100, -1);
        }
        // update the gamehandler with value if it hasn't hit the floor yet
        if (myState == ProjectileState.Flying)
            gameHandler.ShotMade(BUTT_CRACK_SCORE * GameValues.getProjectilePointsMultiplier(projectileType));

        // finally send the ball back to the launcher
        this.CheckInvokeAndCancel("Kill");
        this.CheckInvokeAndCancel("FadeOut");
        // The launcher is told before Kill, and Kill tells it again; both calls use the same
        // instance ID.
        launcher.DeleteProjecile(this.GetInstanceID());

        Kill();
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.name == "Sniper1" || other.name == "Sniper2")
            hitSniperBoundary = true;
    }

    /*
     * Destroy (kill) projectile if needed.
     */
    void OnCollisionEnter(Collision collision)
    {
        // are we hitting the ass crack?
        if (collision.collider.CompareTag("ButtCrack"))
        {
            HitCrack();
            return;
        }

        // Collisions with other projectiles and while in the HUD are ignored, but the crack check
        // above still runs first.
        if (collision.collider.CompareTag("Projectile") || myState == ProjectileState.InHud) return;

        // did we hit the right hand
        if (collision.collider.transform.root.CompareTag("Character"))
        {
            // did the object hit the right hand of character
            if (collision.collider.name == "RightHandCol" && !this.hitPlumber)
            {
                // you just got a Right  handed trick shot
                this.hitHandFirst = true;
            }

            if (!this.hitPlumber)
            {
                // tell the character that they have been hit
                characterController.Hit();
                this.hitPlumber = true;

                // make audio response for bounce hit
                objectPool.PlaySoftHit(this.audio);
            }

            // you just started a crack back surf?
            if (this.myTransform.position.z > maxZforSurf) this.startedAtTopOfBack = true;

            this.hitAnythingBeforeCrack = true;
        }

        // Each collision reschedules the timers, so Kill comes killTimeout seconds after the
        // latest contact; fading is skipped on isShittyDevice.
        if (!GameValues.isShittyDevice) this.CheckInvokeAndInvoke("FadeOut", killTimeout - fadeOutTime);
        this.CheckInvokeAndInvoke("Kill", killTimeout);

        // Hit floor, show hit sound.
        if (collision.collider.CompareTag("Floor") || collision.collider.CompareTag("Counter"))
        {
            // hitFloor keeps the floor sound and the miss to the first floor contact until Kill
            // clears it.
            if (!hitFloor)
            {
                gameHandler.GetGameData.soundManager.PlaySound(audio, projectileSound);
                ShotMissed();
                hitFloor = true;
            }
            SetCollidersForFloor();

            // set the flag indicating that this projectile was out of the hud and not trying to launch anymore.
            this.myState = ProjectileState.HitFloor;

            // send launcher message that this projectile is done
            launcher.DeleteProjecile(this.GetInstanceID());
        }
    }

    public void SetCollidersForFloor()
    {
        if (projectileType == ProjectileType.IceCube || projectileType == ProjectileType.BottleCap
           || projectileType == ProjectileType.SeaShell || projectileType == ProjectileType.Nut
           || projectileType == ProjectileType.Quarter || projectileType == ProjectileType.CheesePuff
           || projectileType == ProjectileType.Loonie || projectileType == ProjectileType.MiniDonut
           || projectileType == ProjectileType.Creamer || projectileType == ProjectileType.Peanut
           || projectileType == ProjectileType.Strawberry
           )
        {
            // quarter on the floor rolls, make sure only box collider exists.
            if (myBoxCollider) myBoxCollider.enabled = true;
            // On the floor these types keep only the box collider so round shapes stop rolling.
            if (mySphereCollider) mySphereCollider.enabled = false;
        }
        else
        {
            if (myBoxCollider) myBoxCollider.enabled = true;
            else if (mySphereCollider) mySphereCollider.enabled = true;
        }
    }

    /*
     * Info to call for pooling...
     */
    public void Kill()
    {
        StopCoroutine("CheckBodySurfing");
        this.fadingOut = false;
        this.hitHandFirst = false;
        this.startedAtTopOfBack = false;
        this.hitDuck = false;

        if (myTransform)
        {
            if (launcher) launcher.DeleteProjecile(this.GetInstanceID());
            puddleCreated = false;

            // before disabling set the parent back to the pool
            myTransform.parent = poolTransform;
            if (mySphereCollider) mySphereCollider.enabled = false;
            if (myBoxCollider) myBoxCollider.enabled = false;
            constantForce.enabled = false;
            myRigidbody.useGravity = false;
            // Non-kinematic with zero velocity so the next Launch starts from rest.
            myRigidbody.isKinematic = false;
            myRigidbody.velocity = Vector3.zero;
            myRigidbody.angularVelocity = Vector3.zero;
            myTransform.rotation = poolTransform.rotation;
            myTransform.position = poolTransform.position;
            myState = ProjectileState.InPool;

            if (destroyWhenDone)
            {
                Destroy(this.gameObject);
                // The challenge count drops only for shots that never touched the floor; Destroy
                // takes effect at frame end, so this still runs.
                if (hitFloor == false && setState != null)
                {
                    setState.objectCount--;
                    setState.checkState();
                }
            }
            else
            {
                // set game object inactive to stop rendering
                this.gameObject.SetActiveRecursively(false);
            }


            hitFloor = false;
        }
    }

    public void FadeOut()
    {
        // already fading out
        if (fadingOut || projectileType == ProjectileType.IceCube || myState == ProjectileState.InHud) return;

        // start the process of fading out
        fadingOut = true;
        fadeStartTime = Time.time;
    }

    // Sent by a DisableForce trigger: turns off the downward push that Launch enabled.
    void DisableForce()
    {
        constantForce.enabled = false;
    }

    // Sent by the goose when this projectile hits it; HitCrack then gives the duck-hunt bonus.
    void HitDuck()
    {
        hitDuck = true;
    }


    public void HitBounds() {
        if (this.myState != ProjectileState.InHud)
        {
            // the ball missed the basket so send that message back to the gamehandler
            ShotMissed();
            Kill();
        }
        else
        {
            // this method does not work when projectile is in the hud
            Debug.Log("Ignoring HitBounds() method on " + this.name + " because I am in the HUD");
            // HUD projectiles are never counted as misses or pooled here.
            return;
        }
    }

    /*
     * did the shot get missed -- informs the character controller
     */
    void ShotMissed()
    {
        // At most one miss is reported per shot; Activate clears the flag.
        if (!shotMissedCalled)
        {
            gameHandler.ShotMissed(myTransform.position);
            shotMissedCalled = true;
        }
    }

    // to determine if body surfing occurred -- on the rim
    public void StartRimJobTimer()
    {
        timeOnRim = Time.realtimeSinceStartup;
    }

    public void EndRimJobTimer()
    {
        // Reuses the start timestamp as the elapsed time. Launch clears it, so a shot that never
        // reached the rim has no start and is no rim shot.
        if (timeOnRim == 0) return;
        timeOnRim = Time.realtimeSinceStartup - timeOnRim;
        if (timeOnRim > GameValues.rimJobTime) wasRimShot = true;
    }
}
