/*
 * Provides a central publish/subscribe hub in which each game notification is a static event
 * paired with a static RaiseOn method that invokes it. A producer calls a RaiseOn method, and
 * every handler added with += runs synchronously, in subscription order, before that call returns.
 * With no subscribers the call does nothing. Nothing is queued or remembered between calls, so a
 * listener only hears events raised while it is subscribed. All members are static, so the only
 * shared state is the invocation lists, which persist for the whole run whether or not an
 * EventManager component exists in a scene.
 */
using UnityEngine;

/// <summary>
/// Only static members are declared, so deriving from MonoBehaviour does not change how events are
/// raised. Callers never need a reference to an instance, and adding or destroying the component
/// leaves existing subscriptions untouched.
/// </summary>
public class EventManager : MonoBehaviour {

    /// <summary>
    /// Each delegate type fixes one event's signature, and handlers must match it exactly. Adding,
    /// removing or reordering a parameter breaks every subscriber and every RaiseOn call for that
    /// event at compile time, which shows every place that needs updating.
    /// </summary>
    public delegate void ProfileCorruptedEventHandler();
    /// <summary>
    /// Outside this class an event only allows += and -=. Invoking it or comparing it to null is
    /// limited to EventManager itself, which is why each event has a public RaiseOn wrapper. The
    /// backing delegate starts null and becomes null again when the last handler is removed.
    /// </summary>
    public static event ProfileCorruptedEventHandler OnProfileCorrupted;
    public static void RaiseOnProfileCorrupted() {
        // The null test skips invocation when nobody has subscribed, because invoking a null
        // delegate would throw NullReferenceException. For example, if this runs before any
        // listener has registered, RaiseOnProfileCorrupted() simply returns without effect. Every
        // RaiseOn method below uses the same guard.
        if (OnProfileCorrupted != null)
            OnProfileCorrupted();
    }

    public delegate void EnemySpawnEventHandler(EnemyEntity enemy);
    /// <summary>
    /// A handler added twice is called twice per raise, and a single -= removes only one copy.
    /// Subscribers that register in OnEnable therefore need exactly one matching -= in OnDisable,
    /// or they keep receiving calls, or are kept referenced by the static list after they are gone.
    /// </summary>
    public static event EnemySpawnEventHandler OnEnemySpawn;
    /// <summary>
    /// The enemy reference is passed unchanged to each handler. All handlers receive the same
    /// object, so a change one handler makes to it is visible to handlers that run later and to the
    /// caller afterwards. A null enemy is forwarded as-is, since nothing here checks it.
    /// </summary>
    public static void RaiseOnEnemySpawn(EnemyEntity enemy) {
        // Handlers run in the order they subscribed. If one throws, the exception propagates out
        // of RaiseOnEnemySpawn to the caller, and handlers later in the list do not run for that
        // raise.
        if (OnEnemySpawn != null)
            OnEnemySpawn(enemy);
    }

    public delegate void EnemyDieEventHandler(EnemyEntity enemy);
    /// <summary>
    /// There is no filtering by enemy: every handler is called for every enemy that dies, and each
    /// handler must inspect the argument itself if it cares about only some enemies.
    /// </summary>
    public static event EnemyDieEventHandler OnEnemyDie;
    public static void RaiseOnEnemyDie(EnemyEntity enemy) {
        if (OnEnemyDie != null)
            OnEnemyDie(enemy);
    }
    
    public delegate void EnemyReachWallEventHandler (EnemyEntity enemy);
    /// <summary>
    /// OnEnemyReachWall and OnEnemyExit below are separate invocation lists with the same
    /// signature. Raising one never triggers the other, so a listener that needs both must
    /// subscribe to each.
    /// </summary>
    public static event EnemyReachWallEventHandler OnEnemyReachWall;
    public static void RaiseOnEnemyReachWall (EnemyEntity enemy) {
        if (OnEnemyReachWall != null)
            OnEnemyReachWall (enemy);
    }

    public delegate void EnemyExitEventHandler (EnemyEntity enemy);
    public static event EnemyExitEventHandler OnEnemyExit;
    public static void RaiseOnEnemyExit (EnemyEntity enemy) {
        if (OnEnemyExit != null)
            OnEnemyExit (enemy);
    }

    public delegate void EnemyTookDamageEventHandler(EnemyEntity enemy);
    /// <summary>
    /// OnEnemyTookDamage and OnEnemyTookCriticalDamage are independent. Raising the critical
    /// variant does not also raise this one, so a listener counting every hit needs both
    /// subscriptions unless the caller raises both.
    /// </summary>
    public static event EnemyTookDamageEventHandler OnEnemyTookDamage;
    public static void RaiseOnEnemyTookDamage(EnemyEntity enemy) {
        if (OnEnemyTookDamage != null)
            OnEnemyTookDamage(enemy);
    }

    public delegate void EnemyTookCriticalDamageEventHandler(EnemyEntity enemy);
    public static event EnemyTookCriticalDamageEventHandler OnEnemyTookCriticalDamage;
    public static void RaiseOnEnemyTookCriticalDamage(EnemyEntity enemy) {
        if (OnEnemyTookCriticalDamage != null)
            OnEnemyTookCriticalDamage(enemy);
    }

    /// <summary>
    /// Vector3 is a struct, so each handler receives its own copy of point and cannot change the
    /// caller's value. The buff, being a reference, is shared by every handler. Neither radius nor
    /// buff is validated, so a zero or negative radius or a null buff reaches handlers unchanged.
    /// </summary>
    public delegate void EnemyBuffEventHandler(Vector3 point, float radius, BaseBuff buff);
    public static event EnemyBuffEventHandler OnEnemyBuff;
    public static void RaiseOnEnemyBuff(Vector3 point, float radius, BaseBuff buff) {
        if (OnEnemyBuff != null)
            OnEnemyBuff(point, radius, buff);
    }

    public delegate void EnemyPickupEventHandler (string pickup);
    /// <summary>
    /// The pickup is identified only by a string, and nothing here checks it. Handlers decide how
    /// to match it, and a null or empty string is passed through as given.
    /// </summary>
    public static event EnemyPickupEventHandler OnEnemyPickup;
    public static void RaiseOnEnemyPickup (string pickup) {
        if (OnEnemyPickup != null)
            OnEnemyPickup (pickup);
    }

    public delegate void KillAllEnemiesEventHandler();
    /// <summary>
    /// No arguments are carried, so handlers must locate the affected enemies themselves. If a
    /// handler raises OnEnemyDie for each enemy, those nested raises finish completely before the
    /// next OnKillAllEnemies handler starts, because every raise is synchronous.
    /// </summary>
    public static event KillAllEnemiesEventHandler OnKillAllEnemies;
    public static void RaiseOnKillAllEnemies() {
        if (OnKillAllEnemies != null)
            OnKillAllEnemies();
    }

    public delegate void WaveEndedEventHandler(string id);
    /// <summary>
    /// Wave end and wave start below both use a string id. Pairing a start with its end depends
    /// entirely on callers passing the same id to both, since nothing here pairs or orders them.
    /// </summary>
    public static event WaveEndedEventHandler OnWaveEnded;
    public static void RaiseOnWaveEnded (string id) {
        if (OnWaveEnded != null)
            OnWaveEnded(id);
    }

    public delegate void WaveStartedEventHandler(string id);
    public static event WaveStartedEventHandler OnWaveStarted;
    public static void RaiseOnWaveStarted (string id) {
        if (OnWaveStarted != null)
            OnWaveStarted(id);
    }

    public delegate void PlayerProjectileFiredEventHandler(int ammo);
    /// <summary>
    /// The ammo value is an int here, while the elemental and lightning events further down pass
    /// float amounts. Calling this with a float needs an explicit cast, which truncates toward
    /// zero; for example, 2.9f becomes 2.
    /// </summary>
    public static event PlayerProjectileFiredEventHandler OnPlayerProjectileFired;
    public static void RaiseOnPlayerProjectileFired(int ammo) {
        if (OnPlayerProjectileFired != null)
            OnPlayerProjectileFired( ammo );
    }

    public delegate void PlayerProjectileHitEventHandler(Vector3 point, float radius, float damage, DamageType type);
    /// <summary>
    /// There are four positional arguments. Because radius and damage are both float, swapping them
    /// at a call site compiles silently and handlers would read the wrong values. The point is
    /// copied for each handler as a struct, while type is a plain enum value.
    /// </summary>
    public static event PlayerProjectileHitEventHandler OnPlayerProjectileHit;
    public static void RaiseOnPlayerProjectileHit(Vector3 point, float radius, float damage, DamageType type) {
        if (OnPlayerProjectileHit != null)
            OnPlayerProjectileHit(point, radius, damage, type);
            
    }

    public delegate void PlayerBallistaReloadEventHandler();
    /// <summary>
    /// Parameterless notifications such as this one and OnElementalChanged only signal that
    /// something happened. Handlers must read the current state from elsewhere, and they see that
    /// state as it is when each handler runs, including any changes made by earlier handlers.
    /// </summary>
    public static event PlayerBallistaReloadEventHandler OnPlayerBallistaReload;
    public static void RaiseOnPlayerBallistaReload() {
        if (OnPlayerBallistaReload != null)
            OnPlayerBallistaReload();
    }

    public delegate void ElementalChangedEventHandler();
    public static event ElementalChangedEventHandler OnElementalChanged;
    public static void RaiseOnElementalChanged() {
        if (OnElementalChanged != null)
            OnElementalChanged();
    }
    
    public delegate void PlayerElementalFiredEventHandler (float ammo, GROUND_POWER_TYPE gpt);
    /// <summary>
    /// The gpt value is forwarded unchanged. Because GROUND_POWER_TYPE is an enum, any integer cast
    /// to it is accepted even if it names no declared member, so handlers that switch on it need a
    /// default branch to cover such values.
    /// </summary>
    public static event PlayerElementalFiredEventHandler OnPlayerElementalFired;
    public static void RaiseOnPlayerElementalFired (float ammo, GROUND_POWER_TYPE gpt) {
        if (OnPlayerElementalFired != null)
            OnPlayerElementalFired( ammo, gpt );
    }

	// BALLISTA

    public delegate void PlayerBallistaUpgradeSuccessEventHandler(WeaponBallista ballista);
    /// <summary>
    /// The ballista instance itself is passed, so handlers can read its values directly. They see
    /// its state at call time, including any changes made by earlier handlers in the list.
    /// </summary>
    public static event PlayerBallistaUpgradeSuccessEventHandler OnPlayerBallistaUpgradeSuccess;
    public static void RaiseOnPlayerBallistaUpgradeSuccess(WeaponBallista ballista) {
        if (OnPlayerBallistaUpgradeSuccess != null)
            OnPlayerBallistaUpgradeSuccess(ballista);
            
    }

	// WALL

    public delegate void PlayerWallUpgradeSuccessEventHandler (PlayerWall wall);
    /// <summary>
    /// This works like the ballista success event but passes the PlayerWall instance. Every handler
    /// shares that one reference, and a null wall is forwarded without checks.
    /// </summary>
    public static event PlayerWallUpgradeSuccessEventHandler OnPlayerWallUpgradeSuccess;
    public static void RaiseOnPlayerWallUpgradeSuccess (PlayerWall wall) {
        if (OnPlayerWallUpgradeSuccess != null)
            OnPlayerWallUpgradeSuccess(wall);
    }

	// ELEMENTAL

    public delegate void PlayerElementalUpgradeSuccessEventHandler();
    /// <summary>
    /// Unlike the ballista and wall success events, no object is passed, so handlers must look up
    /// the new elemental state on their own.
    /// </summary>
    public static event PlayerElementalUpgradeSuccessEventHandler OnPlayerElementalUpgradeSuccess;
    public static void RaiseOnPlayerElementalUpgradeSuccess() {
        if (OnPlayerElementalUpgradeSuccess != null)
            OnPlayerElementalUpgradeSuccess();
    }

    public delegate void PlayerStatUpgradeSuccessEventHandler(UpgradeStat type);
    /// <summary>
    /// The type argument tells handlers which stat changed. One subscription covers every
    /// UpgradeStat value, so a handler branches on type rather than subscribing once per stat.
    /// </summary>
    public static event PlayerStatUpgradeSuccessEventHandler OnPlayerStatUpgradeSuccess;
    public static void RaiseOnPlayerStatUpgradeSuccess(UpgradeStat type) {
        if (OnPlayerStatUpgradeSuccess != null)
            OnPlayerStatUpgradeSuccess(type);
    }

    public delegate void LightningUsedEventHandler (float ammo, float time);
    /// <summary>
    /// Both values are floats passed in the order ammo then time, so swapping them at a call site
    /// still compiles. Nothing checks that time is positive, so a zero or negative value arrives
    /// unchanged.
    /// </summary>
    public static event LightningUsedEventHandler OnLightningUsed;
    public static void RaiseOnLightningUsed (float ammo, float time) {
        if (OnLightningUsed != null)
            OnLightningUsed(ammo, time);
            
    }

    public delegate void LightningBarFullEventHandler (float ammo);
    /// <summary>
    /// Carries a single float. This list is distinct from OnLightningFilled further down, which has
    /// no arguments, so raising one never notifies subscribers of the other.
    /// </summary>
    public static event LightningBarFullEventHandler OnLightningBarFull;
    public static void RaiseOnLightningBarFull (float ammo) {
        if (OnLightningBarFull != null)
            OnLightningBarFull(ammo);
            
    }

    public delegate void PlayerTakeDamageEventHandler(int damage);
    /// <summary>
    /// The damage is an int with no range check, so a negative value reaches handlers as given.
    /// This event carries only an amount, while OnPlayerTookDamage below carries a PlayerWall
    /// instead. The two are separate lists, and raising one does not raise the other.
    /// </summary>
    public static event PlayerTakeDamageEventHandler OnPlayerTakeDamage;
    public static void RaiseOnPlayerTakeDamage(int damage) {
        if (OnPlayerTakeDamage != null)
            OnPlayerTakeDamage(damage);
            
    }

    public delegate void PlayerDiedEventHandler();
    /// <summary>
    /// Handlers run synchronously inside RaiseOnPlayerDied. A handler that destroys objects or
    /// changes scenes does so before the remaining handlers run and before the caller's next
    /// statement executes.
    /// </summary>
    public static event PlayerDiedEventHandler OnPlayerDied;
    public static void RaiseOnPlayerDied() {
        if (OnPlayerDied != null)
            OnPlayerDied();
    }

    // Wall

    public delegate void PlayerUpgradeWallEventHandler();
    /// <summary>
    /// OnPlayerUpgradeWall and OnPlayerUpgradeBallista are separate from the UpgradeSuccess events
    /// above, and nothing in this class raises one from another. A listener that cares about both
    /// kinds must subscribe to each.
    /// </summary>
    public static event PlayerUpgradeWallEventHandler OnPlayerUpgradeWall;
    public static void RaiseOnPlayerUpgradeWall() {
        if (OnPlayerUpgradeWall != null)
            OnPlayerUpgradeWall();
    }

    public delegate void PlayerUpgradeBallistaEventHandler (PLAYER_BALLISTA_PARTS part);
    public static event PlayerUpgradeBallistaEventHandler OnPlayerUpgradeBallista;
    public static void RaiseOnPlayerUpgradeBallista (PLAYER_BALLISTA_PARTS part) {
        if (OnPlayerUpgradeBallista != null)
            OnPlayerUpgradeBallista(part);
    }

    public delegate void PlayerTookDamageEventHandler(PlayerWall wall);
    /// <summary>
    /// OnPlayerTookDamage passes a PlayerWall reference rather than an amount. Every handler
    /// receives the same wall instance, so a handler's changes to it are visible to the handlers
    /// after it.
    /// </summary>
    public static event PlayerTookDamageEventHandler OnPlayerTookDamage;
    public static void RaiseOnPlayerTookDamage(PlayerWall wall) {
        if (OnPlayerTookDamage != null)
            OnPlayerTookDamage(wall);
    }

    // Mana
    public delegate void PlayerManaValueEventHandler(float mana);
    /// <summary>
    /// The mana value is forwarded as a float. This hub keeps no last value, so a listener that
    /// subscribes after a raise does not learn the current mana until the next
    /// RaiseOnPlayerManaValue call.
    /// </summary>
    public static event PlayerManaValueEventHandler OnPlayerManaValue;
    public static void RaiseOnPlayerManaValue(float mana) {
        if (OnPlayerManaValue != null)
            OnPlayerManaValue(mana);
    }

    public delegate void NotEnoughManaEventHandler (float mana);
    /// <summary>
    /// Carries the mana value at the moment of the raise. Nothing checks it against any threshold,
    /// so handlers decide what the amount means.
    /// </summary>
    public static event NotEnoughManaEventHandler OnNotEnoughMana;
    public static void RaiseOnNotEnoughMana (float mana) {
        if (OnNotEnoughMana != null)
            OnNotEnoughMana(mana);
    }

    // Power 
    public delegate void PlayerChangeGroundWeaponEventHandler (GROUND_POWER_TYPE current);
    /// <summary>
    /// OnPlayerChangeGroundWeapon and OnPlayerChangeGroundWeaponSuccess take the same argument but
    /// are separate lists. Raising the first does not raise the second, so which handlers run
    /// depends on which RaiseOn method the caller picks.
    /// </summary>
    public static event PlayerChangeGroundWeaponEventHandler OnPlayerChangeGroundWeapon;
    public static void RaiseOnPlayerChangeGroundWeapon (GROUND_POWER_TYPE current) {
        if (OnPlayerChangeGroundWeapon != null)
            OnPlayerChangeGroundWeapon(current);
    }
    
    public delegate void PlayerChangeGroundWeaponSuccessEventHandler (GROUND_POWER_TYPE current);
    public static event PlayerChangeGroundWeaponSuccessEventHandler OnPlayerChangeGroundWeaponSuccess;
    public static void RaiseOnPlayerChangeGroundWeaponSuccess (GROUND_POWER_TYPE current) {
        if (OnPlayerChangeGroundWeaponSuccess != null)
            OnPlayerChangeGroundWeaponSuccess(current);
    }
    
    public delegate void PlayerLevelUpEventHandler();
    /// <summary>
    /// OnPlayerLevelUp and OnLivesRecharge carry no arguments. Handlers must read levels or lives
    /// from their own sources, at whatever value they hold when the handler runs.
    /// </summary>
    public static event PlayerLevelUpEventHandler OnPlayerLevelUp;
    public static void RaiseOnPlayerLevelUp() {
        if (OnPlayerLevelUp != null)
            OnPlayerLevelUp();
    }

    public delegate void LivesRechargeEventHandler();
    public static event LivesRechargeEventHandler OnLivesRecharge;
    public static void RaiseOnLivesRecharge() {
        if (OnLivesRecharge != null)
            OnLivesRecharge();
    }

    public delegate void InputOneVectorEventHandler(Vector3 point);
    public static event InputOneVectorEventHandler OnInputOneVector;
    public static void RaiseOnInputOneVector(Vector3 point) {
        if (OnInputOneVector != null)
            OnInputOneVector(point);
    }

    /// <summary>
    /// Both arguments are Vector3 in start, end order. Because they share a type, swapping them at
    /// a call site compiles without error. Each handler gets its own copies of both.
    /// </summary>
    public delegate void InputTwoVectorEventHandler(Vector3 start, Vector3 end);
    public static event InputTwoVectorEventHandler OnInputTwoVector;
    public static void RaiseOnInputTwoVector(Vector3 start, Vector3 end) {
        if (OnInputTwoVector != null)
            OnInputTwoVector(start, end);
    }

    public delegate void InputThreeVectorEventHandler(Vector3 point);
    /// <summary>
    /// This takes one Vector3, the same shape as InputOneVectorEventHandler, but the delegate types
    /// are distinct. A method with that signature can subscribe to either event, yet a delegate
    /// instance of one type cannot be assigned to the other without wrapping it.
    /// </summary>
    public static event InputThreeVectorEventHandler OnInputThreeVector;
    public static void RaiseOnInputThreeVector (Vector3 point) {
        if (OnInputThreeVector != null)
            OnInputThreeVector(point);
    }

    public delegate void InputReloadEventHandler();
    /// <summary>
    /// OnInputReload and OnInputVoid carry no data. Any handler that needs a position or target
    /// must get it elsewhere at the time it runs.
    /// </summary>
    public static event InputReloadEventHandler OnInputReload;
    public static void RaiseOnInputReload() {
        if (OnInputReload != null)
            OnInputReload();
    }

    public delegate void InputVoidEventHandler();
    public static event InputVoidEventHandler OnInputVoid;
    public static void RaiseOnInputVoid() {
        if (OnInputVoid != null)
            OnInputVoid();
    }

    public delegate void LevelLoadedEventHandler(BattleManager level);
    /// <summary>
    /// The BattleManager reference is shared by all handlers. Nothing here checks that it is
    /// non-null.
    /// </summary>
    public static event LevelLoadedEventHandler OnLevelLoaded;
    public static void RaiseOnLevelLoaded(BattleManager level) {
        if (OnLevelLoaded != null)
            OnLevelLoaded( level );
    }

    public delegate void BattleOverEventHandler(BattleManager battle);
    /// <summary>
    /// OnBattleOver and OnBattleOverStatsUpdated are independent lists. If a caller raises both,
    /// listeners see them in whatever order the caller uses, since this class imposes no sequence
    /// between events.
    /// </summary>
    public static event BattleOverEventHandler OnBattleOver;
    public static void RaiseOnBattleOver(BattleManager battle) {
      if(OnBattleOver != null)
        OnBattleOver(battle);
    }
    
    public delegate void BattleOverStatsUpdatedEventHandler(BattleManager battle, int number, bool isWon, bool isLeveledUp);
    /// <summary>
    /// The number is an int, and isWon and isLeveledUp are both bool, so swapping the two flags at
    /// a call site compiles silently. For example, RaiseOnBattleOverStatsUpdated(b, 3, true, false)
    /// gives handlers number 3, isWon true and isLeveledUp false.
    /// </summary>
    public static event BattleOverStatsUpdatedEventHandler OnBattleOverStatsUpdated;
    public static void RaiseOnBattleOverStatsUpdated(BattleManager battle, int number, bool isWon, bool isLeveledUp) {
        if (OnBattleOverStatsUpdated != null)
            OnBattleOverStatsUpdated(battle, number, isWon, isLeveledUp);
    }

    public delegate void BattleStartedEventHandler(BattleManager battle);
    /// <summary>
    /// OnBattleStarted, OnLevelDayStart and OnBattleWon below all forward a BattleManager unchanged
    /// and are separate lists, so raising one does not raise the others.
    /// </summary>
    public static event BattleStartedEventHandler OnBattleStarted;
    public static void RaiseOnBattleStarted (BattleManager battle) {
        if (OnBattleStarted != null)
            OnBattleStarted(battle);
    }

    public delegate void LevelDayStartEventHandler (BattleManager level);
    public static event LevelDayStartEventHandler OnLevelDayStart;
    public static void RaiseOnLevelDayStart(BattleManager level) {
      if(OnLevelDayStart != null)
        OnLevelDayStart(level);
    }

    public delegate void BattleWonEventHandler (BattleManager level);
    public static event BattleWonEventHandler OnBattleWon;
    public static void RaiseOnBattleWon(BattleManager level) {
      if(OnBattleWon != null)
        OnBattleWon(level);
    }

    public delegate void BattleUnlockedEventHandler(int sessions);
    /// <summary>
    /// The sessions and battle values are plain ints with no range check, so zero or negative
    /// values reach handlers unchanged.
    /// </summary>
    public static event BattleUnlockedEventHandler OnBattleUnlocked;
    public static void RaiseOnBattleUnlocked(int sessions) {
      if(OnBattleUnlocked != null)
        OnBattleUnlocked(sessions);
    }
    
    public delegate void FinalWaveEventHandler (int battle);
    public static event FinalWaveEventHandler OnFinalWave;
    public static void RaiseOnFinalWave(int battle) {
      if(OnFinalWave != null)
        OnFinalWave(battle);
    }
    
    public delegate void GameAbortedEventHandler();
    /// <summary>
    /// Carries no data. It is a separate list from OnLevelGameOver below, which passes the
    /// BattleManager, so subscribing to one does not deliver the other.
    /// </summary>
    public static event GameAbortedEventHandler OnGameAborted;
    public static void RaiseOnGameAborted() {
      if(OnGameAborted != null)
        OnGameAborted();
    }
    
    public delegate void LevelGameOverEventHandler (BattleManager level);
    public static event LevelGameOverEventHandler OnLevelGameOver;
    public static void RaiseOnLevelGameOver(BattleManager level) {
      if(OnLevelGameOver != null)
        OnLevelGameOver(level);
    }
    
    public delegate void LevelManagerTogglePickupsEventHandler (bool spawn);
    /// <summary>
    /// The spawn flag is forwarded as given. This class remembers neither value, so a listener that
    /// subscribes late does not learn the current setting until the next raise.
    /// </summary>
    public static event LevelManagerTogglePickupsEventHandler OnLevelManagerTogglePickups;
    public static void RaiseOnLevelManagerTogglePickups(bool spawn) {
      if(OnLevelManagerTogglePickups != null)
        OnLevelManagerTogglePickups(spawn);
    }
    
    public delegate void LevelManagerKillstreakEventHandler (int count, int gold);
    /// <summary>
    /// The count and gold values are both int and positional. For example,
    /// RaiseOnLevelManagerKillstreak(5, 100) delivers count 5 and gold 100, while swapping the
    /// arguments would still compile.
    /// </summary>
    public static event LevelManagerKillstreakEventHandler OnLevelManagerKillstreak;
    public static void RaiseOnLevelManagerKillstreak(int count, int gold) {
      if(OnLevelManagerKillstreak != null)
        OnLevelManagerKillstreak(count, gold);
    }

    public delegate void LevelManagerHeadStartUsedEventHandler ();
    public static event LevelManagerHeadStartUsedEventHandler OnLevelManagerHeadStartUsed;
    public static void RaiseOnLevelManagerHeadStartUsed() {
      if(OnLevelManagerHeadStartUsed != null)
        OnLevelManagerHeadStartUsed();
    }
    
    public delegate void DifficultyChangeEventHandler();
    /// <summary>
    /// OnDifficultyChange passes no value, unlike OnDebugDifficultyChange further down, which
    /// passes an int. Handlers here must read the difficulty from elsewhere.
    /// </summary>
    public static event DifficultyChangeEventHandler OnDifficultyChange;
    public static void RaiseOnDifficultyChange() {
      if(OnDifficultyChange != null)
        OnDifficultyChange();
    }
    
    public delegate void GamePausedEventHandler (bool pause);
    /// <summary>
    /// One list serves both values of pause, so a handler must branch on the argument. Raising the
    /// same value twice calls the handlers twice, because nothing tracks the previous state.
    /// </summary>
    public static event GamePausedEventHandler OnGamePaused;
    public static void RaiseOnGamePaused(bool pause) {
      if(OnGamePaused != null)
        OnGamePaused(pause);
    }

    public delegate void FileManagerReadyEventHandler (bool online, float transferTime, float filesLoadingTime, string transferError);
    /// <summary>
    /// There are four arguments: a bool, two floats and a string. transferTime and filesLoadingTime
    /// share the float type, so the compiler cannot catch them swapped at a call site.
    /// transferError may be null or empty and is forwarded as-is.
    /// </summary>
    public static event FileManagerReadyEventHandler OnFileManagerReady;
    public static void RaiseOnFileManagerReady(bool online, float transferTime, float filesLoadingTime, string transferError) {
      if(OnFileManagerReady != null)
        OnFileManagerReady(online, transferTime, filesLoadingTime ,transferError);
    }

    public delegate void MandatoryUpdateEventHandler ();
    public static event MandatoryUpdateEventHandler OnMandatoryUpdate;
    public static void RaiseOnMandatoryUpdate() {
      // This uses braces unlike its neighbours but behaves the same way: with no subscribers there
      // is no call.
      if (OnMandatoryUpdate != null) {
        OnMandatoryUpdate ();
      }
    }

    //AWARD
    public delegate void BattleGoldReceivedEventHandler (int amount);
    public static event BattleGoldReceivedEventHandler OnBattleGoldReceived;
    /// <summary>
    /// The amount is an int forwarded without checks, so zero or negative values reach handlers
    /// unchanged.
    /// </summary>
    public static void RaiseOnBattleGoldReceived(int amount) {
      if(OnBattleGoldReceived != null)
        OnBattleGoldReceived(amount);
    }

    //// UI
    // Overall UI events
    public delegate void UIMenuShownEventHandler (MenuScreen screen);
    /// <summary>
    /// OnUIMenuShown and OnUIMenuHidden carry the MenuScreen reference. One handler can therefore
    /// serve every screen by inspecting the argument, and each raise reaches all subscribers
    /// whichever screen it names.
    /// </summary>
    public static event UIMenuShownEventHandler OnUIMenuShown;
    public static void RaiseOnUIMenuShown(MenuScreen screen) {
        if(OnUIMenuShown != null)
            OnUIMenuShown(screen);
    }
    
    public delegate void UIMenuHiddenEventHandler (MenuScreen screen);
    public static event UIMenuHiddenEventHandler OnUIMenuHidden;
    public static void RaiseOnUIMenuHidden(MenuScreen screen) {
        if(OnUIMenuHidden != null)
            OnUIMenuHidden(screen);
    }
    
    public delegate void UIMenuButtonEventHandler (MenuScreen screen, string button);
    public static event UIMenuButtonEventHandler OnUIMenuButton;
    /// <summary>
    /// The button is identified by a string, so a handler matches on exact text. A spelling
    /// difference between the caller and a handler compiles, but the two never match.
    /// </summary>
    public static void RaiseOnUIMenuButton(MenuScreen screen, string button) {
        if(OnUIMenuButton != null)
            OnUIMenuButton(screen, button);
    }
    
    // OSFs
    public delegate void GUIShowOSFEventHandler(string osf);
    /// <summary>
    /// The show, hide and signal events for OSF are three separate lists keyed only by a string.
    /// Nothing here checks that a hide follows a show for the same key.
    /// </summary>
    public static event GUIShowOSFEventHandler OnGUIShowOSF;
    public static void RaiseOnGUIShowOSF(string osf) {
      if(OnGUIShowOSF != null)
        OnGUIShowOSF(osf);
    }

    public delegate void GUIHideOSFEventHandler(string osf);
    public static event GUIHideOSFEventHandler OnGUIHideOSF;
    public static void RaiseOnGUIHideOSF(string osf) {
      if(OnGUIHideOSF != null)
        OnGUIHideOSF(osf);
    }

    public delegate void GUISignalOSFEventHandler(string osf);
    public static event GUISignalOSFEventHandler OnGUISignalOSF;
    public static void RaiseOnGUISignalOSF(string osf) {
      if(OnGUISignalOSF != null)
        OnGUISignalOSF(osf);
    }
    
    // Gold at main menu
    public delegate void AddGoldEventHandler(int gold);
    public static event AddGoldEventHandler OnAddGold;
    /// <summary>
    /// The gold value is forwarded unchanged with no range check. This is a separate list from
    /// OnBattleGoldReceived above, so the two never notify each other's subscribers.
    /// </summary>
    public static void RaiseOnAddGold(int gold) {
      if(OnAddGold != null)
        OnAddGold(gold);
    }
    
    // MAIN MENU
    public delegate void UIMenuScreenMainMenuButtonPlayEventHandler (bool immidiateTransition = false);
    public static event UIMenuScreenMainMenuButtonPlayEventHandler OnUIMenuScreenMainMenuButtonPlay;
    /// <summary>
    /// Because immidiateTransition defaults to false on this method,
    /// RaiseOnUIMenuScreenMainMenuButtonPlay() delivers false to every handler. The raise always
    /// passes the value explicitly, so the delegate's own default is not used on this path.
    /// </summary>
    public static void RaiseOnUIMenuScreenMainMenuButtonPlay(bool immidiateTransition = false) {
      if(OnUIMenuScreenMainMenuButtonPlay != null)
        OnUIMenuScreenMainMenuButtonPlay(immidiateTransition);
    }

    // OPTIONS
    public delegate void UIMenuScreenOptionsButtonSoundEventHandler (bool turnOn);
    /// <summary>
    /// The sound and music options below are separate lists, each carrying the requested state in
    /// turnOn. Handlers receive a value rather than a toggle, so raising true twice delivers the
    /// same state both times.
    /// </summary>
    public static event UIMenuScreenOptionsButtonSoundEventHandler OnUIMenuScreenOptionsButtonSound;
    public static void RaiseOnUIMenuScreenOptionsButtonSound(bool turnOn) {
      if(OnUIMenuScreenOptionsButtonSound != null)
        OnUIMenuScreenOptionsButtonSound(turnOn);
    }

    public delegate void UIMenuScreenOptionsButtonMusicEventHandler (bool turnOn);
    public static event UIMenuScreenOptionsButtonMusicEventHandler OnUIMenuScreenOptionsButtonMusic;
    public static void RaiseOnUIMenuScreenOptionsButtonMusic(bool turnOn) {
      if(OnUIMenuScreenOptionsButtonMusic != null)
        OnUIMenuScreenOptionsButtonMusic(turnOn);
    }

    // MAIN MENU BUTTONS
    public delegate void UIMenuMainMenuButtonMoreGamesEventHandler();
    /// <summary>
    /// Parameterless button notification. As with every event here, it does nothing unless some
    /// handler has subscribed before the raise.
    /// </summary>
    public static event UIMenuMainMenuButtonMoreGamesEventHandler OnUIMenuMainMenuButtonMoreGames;
    public static void RaiseOnUIMenuMainMenuButtonMoreGames() {
      if(OnUIMenuMainMenuButtonMoreGames != null)
        OnUIMenuMainMenuButtonMoreGames();
    }

    // FIRST RUN / GAMELOADER
    public delegate void FirstGameMenuDisplayedEventHandler();
    public static event FirstGameMenuDisplayedEventHandler OnFirstGameMenuDisplayed;
    /// <summary>
    /// This event and the three after it carry no arguments and are independent lists. Nothing here
    /// enforces an order between them; any order comes from the callers.
    /// </summary>
    public static void RaiseOnFirstGameMenuDisplayed(){
      if(OnFirstGameMenuDisplayed != null)
        OnFirstGameMenuDisplayed();
    }
    
    public delegate void GameLoadedEventHandler();
    public static event GameLoadedEventHandler OnGameLoaded;
    public static void RaiseOnGameLoaded(){
      if(OnGameLoaded != null)
        OnGameLoaded();
    }

    public delegate void AgeGatingDateDisplayedEventHandler();
    public static event AgeGatingDateDisplayedEventHandler OnAgeGatingDateDisplayed;
    public static void RaiseOnAgeGatingDateDisplayed(){
      if(OnAgeGatingDateDisplayed != null)
        OnAgeGatingDateDisplayed();
    }
    
    public delegate void AgeGatingInformationDisplayedEventHandler();
    public static event AgeGatingInformationDisplayedEventHandler OnAgeGatingInformationDisplayed;
    public static void RaiseOnAgeGatingInformationDisplayed(){
      if(OnAgeGatingInformationDisplayed != null)
        OnAgeGatingInformationDisplayed();
    }
    
    // STORY
    public delegate void StoryScreenDisplayedEventHandler();
    public static event StoryScreenDisplayedEventHandler OnStoryScreenDisplayed;
    public static void RaiseOnStoryScreenDisplayed() {
      if(OnStoryScreenDisplayed != null)
        OnStoryScreenDisplayed();
    }

    //TUTORIAL
    public delegate void TutorialMessageClosedEventHandler(TutorialMessage t);
    /// <summary>
    /// The closed, shown and hidden tutorial events each pass the TutorialMessage instance and are
    /// three separate lists. Raising the closed event does not also raise the hidden one, so a
    /// handler that must react to either has to subscribe to both.
    /// </summary>
    public static event TutorialMessageClosedEventHandler OnTutorialMessageClosed;
    public static void RaiseOnTutorialMessageClosed(TutorialMessage t) {
        if (OnTutorialMessageClosed != null)
            OnTutorialMessageClosed(t);
    }

    public delegate void TutorialMessageShownEventHandler(TutorialMessage t);
    public static event TutorialMessageShownEventHandler OnTutorialMessageShown;
    public static void RaiseOnTutorialMessageShown(TutorialMessage t) {
        if (OnTutorialMessageShown != null)
            OnTutorialMessageShown(t);
    }
    
    public delegate void TutorialMessageHiddenEventHandler(TutorialMessage t);
    public static event TutorialMessageHiddenEventHandler OnTutorialMessageHidden;
    public static void RaiseOnTutorialMessageHidden(TutorialMessage t) {
        if (OnTutorialMessageHidden != null)
            OnTutorialMessageHidden(t);
    }
    
    public delegate void TutorialDayStartEventHandler();
    public static event TutorialDayStartEventHandler OnTutorialDayStart;
    public static void RaiseOnTutorialDayStart() {
        if (OnTutorialDayStart != null)
            OnTutorialDayStart();
    }
    
    public delegate void TutorialWaveOverEventHandler(int lastDifficulty);
    /// <summary>
    /// The lastDifficulty value is an int forwarded without checks. The other tutorial day, refill
    /// and OK events near here carry no data.
    /// </summary>
    public static event TutorialWaveOverEventHandler OnTutorialWaveOver;
    public static void RaiseOnTutorialWaveOver(int lastDifficulty) {
        if (OnTutorialWaveOver != null)
            OnTutorialWaveOver(lastDifficulty);
    }
    
    public delegate void TutorialRefillManaEventHandler();
    public static event TutorialRefillManaEventHandler OnTutorialRefillMana;
    public static void RaiseOnTutorialRefillMana() {
        if (OnTutorialRefillMana != null)
            OnTutorialRefillMana();
    }
    
    public delegate void TutorialRefillLightningEventHandler();
    public static event TutorialRefillLightningEventHandler OnTutorialRefillLightning;
    public static void RaiseOnTutorialRefillLightning() {
        if (OnTutorialRefillLightning != null)
            OnTutorialRefillLightning();
    }
    
    public delegate void TutorialDayEndEventHandler();
    public static event TutorialDayEndEventHandler OnTutorialDayEnd;
    public static void RaiseOnTutorialDayEnd() {
        if (OnTutorialDayEnd != null)
            OnTutorialDayEnd();
    }

    public delegate void ResetTutorialTriggersEventHandler();
    /// <summary>
    /// The reset events for tutorial triggers and promotion triggers are separate lists. Raising
    /// one does not clear whatever the other's subscribers manage.
    /// </summary>
    public static event ResetTutorialTriggersEventHandler OnResetTutorialTriggers;
    public static void RaiseOnResetTutorialTriggers() {
        if (OnResetTutorialTriggers != null)
            OnResetTutorialTriggers();
    }
    
    public delegate void TutorialOkPressedEventHandler();
    public static event TutorialOkPressedEventHandler OnTutorialOkPressed;
    public static void RaiseOnTutorialOkPressed() {
        if (OnTutorialOkPressed != null)
            OnTutorialOkPressed();
    }
    
    public delegate void DisableTutorialsEventHandler();
    public static event DisableTutorialsEventHandler OnDisableTutorials;
    public static void RaiseOnDisableTutorials() {
        if (OnDisableTutorials != null)
            OnDisableTutorials();
    }

    public delegate void ResetPromotionTriggersEventHandler();
    public static event ResetPromotionTriggersEventHandler OnResetPromotionTriggers;
    public static void RaiseOnResetPromotionTriggers() {
        if (OnResetPromotionTriggers != null)
            OnResetPromotionTriggers();
    }

    // Session
    public delegate void SessionTimeoutEventHandler();
    public static event SessionTimeoutEventHandler OnSessionTimeout;
    /// <summary>
    /// Carries no data. Handlers run synchronously within the caller's call to
    /// RaiseOnSessionTimeout.
    /// </summary>
    public static void RaiseOnSessionTimeout() {
        if (OnSessionTimeout != null)
            OnSessionTimeout();
    }

    // ACHIEVEMENTS
    public delegate void AchievementCompleteEventHandler(AchievementItem achievement);
    public static event AchievementCompleteEventHandler OnAchievementComplete;
    /// <summary>
    /// The completion and update events both pass the same AchievementItem reference to all their
    /// handlers. They are separate lists, so a listener that needs both must subscribe twice.
    /// </summary>
    public static void RaiseOnAchievementComplete(AchievementItem achievement) {
        if (OnAchievementComplete != null)
            OnAchievementComplete(achievement);
    }

    public delegate void AchievementUpdateEventHandler(AchievementItem achievement);
    public static event AchievementUpdateEventHandler OnAchievementUpdate;
    public static void RaiseOnAchievementUpdate(AchievementItem achievement) {
        if (OnAchievementUpdate != null)
            OnAchievementUpdate(achievement);
    }

    public delegate void ResetProfileEventHandler();
    public static event ResetProfileEventHandler OnResetProfile;
    /// <summary>
    /// Handlers run synchronously in subscription order. If one throws, the exception leaves
    /// RaiseOnResetProfile and any later handlers are skipped for that raise.
    /// </summary>
    public static void RaiseOnResetProfile() {
        if (OnResetProfile != null)
            OnResetProfile();
    }

    public delegate void AchievementsAuthenticatedEventHandler();
    public static event AchievementsAuthenticatedEventHandler OnAchievementsAuthenticated;
    public static void RaiseOnAchievementsAuthenticated() {
        if (OnAchievementsAuthenticated != null)
            OnAchievementsAuthenticated();
    }


    // SHOP
    public delegate void StoreRefreshCompleteEventHandler(bool b, string s);
    public static event StoreRefreshCompleteEventHandler OnStoreRefreshComplete;
    /// <summary>
    /// The values b and s are positional and have no named meaning here. Handlers receive them as
    /// given, with no check that s is non-null.
    /// </summary>
    public static void RaiseOnStoreRefreshComplete(bool b, string s) {
        if (OnStoreRefreshComplete != null)
            OnStoreRefreshComplete(b, s);
    }

    public delegate void StoreItemTransactionCompleteEventHandler(string id, string title, string price, string currency, bool success, string message);
    /// <summary>
    /// There are six arguments, the first four being strings in id, title, price, currency order.
    /// Because they share a type, swapping any two compiles and handlers read the wrong field. The
    /// price is text, so a handler that needs a number must parse it.
    /// </summary>
    public static event StoreItemTransactionCompleteEventHandler OnStoreItemTransactionComplete;
    public static void RaiseOnStoreItemTransactionComplete(string id, string title, string price, string currency, bool success, string message) {
        if (OnStoreItemTransactionComplete != null)
            OnStoreItemTransactionComplete(id, title, price, currency, success, message);
    }
    
    public delegate void StoreCrystalsTransactionCompleteEventHandler(string id, string title, string price, string currency, bool success, string message, string source);
    /// <summary>
    /// The crystal and coin-doubler completion events add a seventh string, source, after message.
    /// They are separate lists from OnStoreItemTransactionComplete even though the signatures are
    /// close.
    /// </summary>
    public static event StoreCrystalsTransactionCompleteEventHandler OnStoreCrystalsTransactionComplete;
    public static void RaiseOnStoreCrystalsTransactionComplete(string id, string title, string price, string currency, bool success, string message, string source) {
        if (OnStoreCrystalsTransactionComplete != null)
            OnStoreCrystalsTransactionComplete(id, title, price, currency, success, message, source);
    }
    
    public delegate void StoreCoinDoublerTransactionCompleteEventHandler(string id, string title, string price, string currency, bool success, string message, string source);
    public static event StoreCoinDoublerTransactionCompleteEventHandler OnStoreCoinDoublerTransactionComplete;
    public static void RaiseOnStoreCoinDoublerTransactionComplete(string id, string title, string price, string currency, bool success, string message, string source) {
        if (OnStoreCoinDoublerTransactionComplete != null)
            OnStoreCoinDoublerTransactionComplete(id, title, price, currency, success, message, source);
    }

    public delegate void StoreCrystalsStartingTransactionEventHandler(string id);
    /// <summary>
    /// The starting-transaction events carry only the id. Linking a start to its later completion
    /// or cancellation depends on callers passing the same id.
    /// </summary>
    public static event StoreCrystalsStartingTransactionEventHandler OnStoreCrystalsStartingTransaction;
    public static void RaiseOnStoreCrystalsStartingTransaction(string id) {
        if (OnStoreCrystalsStartingTransaction != null)
            OnStoreCrystalsStartingTransaction(id);
    }

    public delegate void StoreCoinDoublerStartingTransactionEventHandler(string id);
    public static event StoreCoinDoublerStartingTransactionEventHandler OnStoreCoinDoublerStartingTransaction;
    public static void RaiseOnStoreCoinDoublerStartingTransaction(string id) {
        if (OnStoreCoinDoublerStartingTransaction != null)
            OnStoreCoinDoublerStartingTransaction(id);
    }

    public delegate void StoreItemTransactionCancelledEventHandler(string id, string title, string price, string currency);
    /// <summary>
    /// The cancelled events pass the four strings without any success flag or message, in the same
    /// id, title, price, currency order as the completion events.
    /// </summary>
    public static event StoreItemTransactionCancelledEventHandler OnStoreItemTransactionCancelled;
    public static void RaiseOnStoreItemTransactionCancelled(string id, string title, string price, string currency) {
        if (OnStoreItemTransactionCancelled != null)
            OnStoreItemTransactionCancelled(id, title, price, currency);
    }

    public delegate void StoreCrystalsTransactionCancelledEventHandler(string id, string title, string price, string currency);
    public static event StoreCrystalsTransactionCancelledEventHandler OnStoreCrystalsTransactionCancelled;
    public static void RaiseOnStoreCrystalsTransactionCancelled(string id, string title, string price, string currency) {
        if (OnStoreCrystalsTransactionCancelled != null)
            OnStoreCrystalsTransactionCancelled(id, title, price, currency);
    }

    public delegate void StoreCoinDoublerTransactionCancelledEventHandler(string id, string title, string price, string currency);
    public static event StoreCoinDoublerTransactionCancelledEventHandler OnStoreCoinDoublerTransactionCancelled;
    public static void RaiseOnStoreCoinDoublerTransactionCancelled(string id, string title, string price, string currency) {
        if (OnStoreCoinDoublerTransactionCancelled != null)
            OnStoreCoinDoublerTransactionCancelled(id, title, price, currency);
    }

    public delegate void StoreGoldTransactionCompleteEventHandler(string id, string title, string price, string currency, bool success, string message, string source);
    /// <summary>
    /// The gold and general families repeat the pattern of starting, complete and cancelled lists.
    /// A listener for every purchase outcome must subscribe to each family separately, because none
    /// of them forwards to another.
    /// </summary>
    public static event StoreGoldTransactionCompleteEventHandler OnStoreGoldTransactionComplete;
    public static void RaiseOnStoreGoldTransactionComplete(string id, string title, string price, string currency, bool success, string message, string source) {
        if (OnStoreGoldTransactionComplete != null)
            OnStoreGoldTransactionComplete(id, title, price, currency, success, message, source);
    }

    public delegate void StoreGoldStartingTransactionEventHandler(string id);
    public static event StoreGoldStartingTransactionEventHandler OnStoreGoldStartingTransaction;
    public static void RaiseOnStoreGoldStartingTransaction(string id) {
        if (OnStoreGoldStartingTransaction != null)
            OnStoreGoldStartingTransaction(id);
    }

    public delegate void StoreGoldTransactionCancelledEventHandler(string id, string title, string price, string currency);
    public static event StoreGoldTransactionCancelledEventHandler OnStoreGoldTransactionCancelled;
    public static void RaiseOnStoreGoldTransactionCancelled(string id, string title, string price, string currency) {
        if (OnStoreGoldTransactionCancelled != null)
            OnStoreGoldTransactionCancelled(id, title, price, currency);
    }

    public delegate void StoreGeneralTransactionCompleteEventHandler(string id, string title, string price, string currency, bool success, string message, string source);
    public static event StoreGeneralTransactionCompleteEventHandler OnStoreGeneralTransactionComplete;
    public static void RaiseOnStoreGeneralTransactionComplete(string id, string title, string price, string currency, bool success, string message, string source) {
        if (OnStoreGeneralTransactionComplete != null)
            OnStoreGeneralTransactionComplete(id, title, price, currency, success, message, source);
    }
    
    public delegate void StoreGeneralStartingTransactionEventHandler(string id);
    public static event StoreGeneralStartingTransactionEventHandler OnStoreGeneralStartingTransaction;
    public static void RaiseOnStoreGeneralStartingTransaction(string id) {
        if (OnStoreGeneralStartingTransaction != null)
            OnStoreGeneralStartingTransaction(id);
    }
    
    public delegate void StoreGeneralTransactionCancelledEventHandler(string id, string title, string price, string currency);
    public static event StoreGeneralTransactionCancelledEventHandler OnStoreGeneralTransactionCancelled;
    public static void RaiseOnStoreGeneralTransactionCancelled(string id, string title, string price, string currency) {
        if (OnStoreGeneralTransactionCancelled != null)
            OnStoreGeneralTransactionCancelled(id, title, price, currency);
    }
    
    public delegate void LeftStoreWithoutBuyingIAPEventHandler();
    public static event LeftStoreWithoutBuyingIAPEventHandler OnLeftStoreWithoutBuyingIAP;
    public static void RaiseOnLeftStoreWithoutBuyingIAP() {
        if (OnLeftStoreWithoutBuyingIAP != null)
            OnLeftStoreWithoutBuyingIAP();
    }
    
    public delegate void OpenedStoreEventHandler(string source);
    public static event OpenedStoreEventHandler OnOpenedStore;
    public static void RaiseOnOpenedStore(string source) {
        if (OnOpenedStore != null)
            OnOpenedStore(source);
    }

    public delegate void StoreTabOpenedEventHandler(string tab, int availableItems, string previousTab, float durationInPreviousTab);
    /// <summary>
    /// The tab and previousTab values are strings, availableItems is an int, and
    /// durationInPreviousTab is a float. All are forwarded without checks, so the float arrives as
    /// given, zero included.
    /// </summary>
    public static event StoreTabOpenedEventHandler OnStoreTabOpened;
    public static void RaiseOnStoreTabOpened(string tab, int availableItems, string previousTab, float durationInPreviousTab) {
        if (OnStoreTabOpened != null)
            OnStoreTabOpened(tab, availableItems, previousTab, durationInPreviousTab);
    }

    public delegate void StoreRealMoneyTabOpenedEventHandler(string source);
    public static event StoreRealMoneyTabOpenedEventHandler OnStoreRealMoneyTabOpened;
    public static void RaiseOnStoreRealMoneyTabOpened(string source) {
        if (OnStoreRealMoneyTabOpened != null)
            OnStoreRealMoneyTabOpened(source);
    }
    
    public delegate void LeftStoreWithoutBuyingVirtualItemsEventHandler();
    public static event LeftStoreWithoutBuyingVirtualItemsEventHandler OnLeftStoreWithoutBuyingVirtualItems;
    public static void RaiseOnLeftStoreWithoutBuyingVirtualItems() {
        if (OnLeftStoreWithoutBuyingVirtualItems != null)
            OnLeftStoreWithoutBuyingVirtualItems();
    }
    
    public delegate void LeftStoreAndBoughtItemsEventHandler(int goldSpent, int crystalsSpent);
    /// <summary>
    /// The goldSpent and crystalsSpent values are both int and positional, so swapping them
    /// compiles silently.
    /// </summary>
    public static event LeftStoreAndBoughtItemsEventHandler OnLeftStoreAndBoughtItems;
    public static void RaiseOnLeftStoreAndBoughtItems(int goldSpent, int crystalsSpent) {
        if (OnLeftStoreAndBoughtItems != null)
            OnLeftStoreAndBoughtItems(goldSpent, crystalsSpent);
    }
    
    public delegate void LightningFilledEventHandler();
    /// <summary>
    /// OnLightningFilled and OnManaFilled carry no amounts, unlike OnLightningBarFull and
    /// OnPlayerManaValue above. Handlers needing the level must read it themselves.
    /// </summary>
    public static event LightningFilledEventHandler OnLightningFilled;
    public static void RaiseOnLightningFilled() {
        if (OnLightningFilled != null)
            OnLightningFilled();
    }
    
    public delegate void ManaFilledEventHandler();
    public static event ManaFilledEventHandler OnManaFilled;
    public static void RaiseOnManaFilled() {
        if (OnManaFilled != null)
            OnManaFilled();
    }

    public delegate void FacebookShareEventHandler();
    /// <summary>
    /// The parameterless sharing, friends-data and invite notifications below are separate lists.
    /// Each one reaches only its own subscribers.
    /// </summary>
    public static event FacebookShareEventHandler OnFacebookShare;
    public static void RaiseOnFacebookShare() {
        if (OnFacebookShare != null)
            OnFacebookShare();
    }
    
    public delegate void FacebookReceivedFriendsDataEventHandler();
    public static event FacebookReceivedFriendsDataEventHandler OnFacebookReceivedFriendsData;
    public static void RaiseOnFacebookReceivedFriendsData() {
        if (OnFacebookReceivedFriendsData != null)
            OnFacebookReceivedFriendsData();
    }
    
    public delegate void FacebookInviteEventHandler();
    public static event FacebookInviteEventHandler OnFacebookInvite;
    public static void RaiseOnFacebookInvite() {
        if (OnFacebookInvite != null)
            OnFacebookInvite();
    }
    
    public delegate void TwitterShareEventHandler();
    public static event TwitterShareEventHandler OnTwitterShare;
    public static void RaiseOnTwitterShare() {
        if (OnTwitterShare != null)
            OnTwitterShare();
    }

    public delegate void FreeItemReceivedEventHandler(string source, int gold, int crystals);
    /// <summary>
    /// The source is a string, and gold and crystals are ints forwarded in that order. Swapping the
    /// two ints compiles without error.
    /// </summary>
    public static event FreeItemReceivedEventHandler OnFreeItemReceived;
    public static void RaiseOnFreeItemReceived(string source, int gold, int crystals) {
        if (OnFreeItemReceived != null)
            OnFreeItemReceived(source, gold, crystals);
    }
    
    //// ADVERTISING ////
    public delegate void AdCompletedEventHandler(BaseAdProvider provider);
    public static event AdCompletedEventHandler OnAdCompleted;
    /// <summary>
    /// Every handler receives the same BaseAdProvider reference, and a null provider would be
    /// passed through unchecked.
    /// </summary>
    public static void RaiseOnAdCompleted(BaseAdProvider provider) {
        if (OnAdCompleted != null)
            OnAdCompleted(provider);
    }
    
    //// ANALYTICS ////
    public delegate void AnalyticsBattleEndEventHandler(int dayReached, int coinsEarned, int crystalsEarned, int wallRepairs, int lightningBought, GROUND_POWER_TYPE selectedGroundPower, 
      int wallLevel, int ballistaLevelArrowSpeed, int ballistaLevelArrow, int ballistaLevelReload, int ballistaLevelClip);
    /// <summary>
    /// There are eleven positional arguments, and all but selectedGroundPower are int. Swapping two
    /// of the int values at a call site compiles silently, so callers must keep the order
    /// dayReached, coinsEarned, crystalsEarned, wallRepairs, lightningBought, selectedGroundPower,
    /// wallLevel, then the four ballista levels.
    /// </summary>
    public static event AnalyticsBattleEndEventHandler OnAnalyticsBattleEnd;
    public static void RaiseOnAnalyticsBattleEnd(int dayReached, int coinsEarned, int crystalsEarned, int wallRepairs, int lightningBought, 
                                               GROUND_POWER_TYPE selectedGroundPower, int wallLevel, int ballistaLevelArrowSpeed, int ballistaLevelArrow, 
                                               int ballistaLevelReload, int ballistaLevelClip) {
        if (OnAnalyticsBattleEnd != null)
          OnAnalyticsBattleEnd(dayReached, coinsEarned, crystalsEarned, wallRepairs, lightningBought, 
                               selectedGroundPower, wallLevel, ballistaLevelArrowSpeed, ballistaLevelArrow, 
                               ballistaLevelReload, ballistaLevelClip);
    }

    //// CORE ////
    public delegate void ReviewUsEventHandler(bool agree);
    public static event ReviewUsEventHandler OnReviewUs;
    /// <summary>
    /// The agree flag is forwarded as given. A single list serves both true and false, so handlers
    /// branch on it.
    /// </summary>
    public static void RaiseOnReviewUs(bool agree) {
        if (OnReviewUs != null)
            OnReviewUs(agree);
    }
    
    public delegate void FacebookAuthEventHandler(bool login, string source);
    /// <summary>
    /// The login flag and source string are forwarded unchanged. The auth events below each carry
    /// their own bool and are separate lists.
    /// </summary>
    public static event FacebookAuthEventHandler OnFacebookAuth; 
    public static void RaiseOnFacebookAuth(bool login, string source) {
        if (OnFacebookAuth != null)
          OnFacebookAuth(login, source);
    }
    
    public delegate void FacebookGotFriendsEventHandler();
    public static event FacebookGotFriendsEventHandler OnFacebookGotFriends;
    public static void RaiseOnFacebookGotFriends() {
        if (OnFacebookGotFriends != null)
          OnFacebookGotFriends();
    }

    public delegate void TwitterAuthEventHandler(bool login);
    public static event TwitterAuthEventHandler OnTwitterAuth; 
    public static void RaiseOnTwitterAuth(bool login) {
        if (OnTwitterAuth != null)
          OnTwitterAuth(login);
    }

    public delegate void GooglePlusAuthEventHandler(bool login);
    public static event GooglePlusAuthEventHandler OnGooglePlusAuth; 
    public static void RaiseOnGooglePlusAuth(bool login) {
        if (OnGooglePlusAuth != null)
          OnGooglePlusAuth(login);
    }

    public delegate void FacebookBragEventHandler(string trophy, int battle);
    /// <summary>
    /// The trophy string and battle int are forwarded in that order, with no check on either.
    /// </summary>
    public static event FacebookBragEventHandler OnFacebookBrag;
    public static void RaiseOnFacebookBrag(string trophy, int battle) {
      if(OnFacebookBrag != null)
        OnFacebookBrag(trophy, battle);
    }
    
    public delegate void SimpleDBGotFriendsEventHandler();
    public static event SimpleDBGotFriendsEventHandler OnSimpleDBGotFriends;
    public static void RaiseOnSimpleDBGotFriends() {
      if(OnSimpleDBGotFriends != null)
        OnSimpleDBGotFriends();
    }
    
    public delegate void FacebookTrophyLostEventHandler (int trophyIndex, int battleIndex);
    /// <summary>
    /// The trophyIndex and battleIndex values are both int, so swapping them at a call site
    /// compiles. For example, RaiseOnFacebookTrophyLost(2, 7) delivers trophyIndex 2 and
    /// battleIndex 7.
    /// </summary>
    public static event FacebookTrophyLostEventHandler OnFacebookTrophyLost;
    public static void RaiseOnFacebookTrophyLost (int trophyIndex, int battleIndex) {
      if(OnFacebookTrophyLost != null)
        OnFacebookTrophyLost(trophyIndex, battleIndex);
    }
    
    public delegate void DailyBonusClaimedEventHandler (int day);
    public static event DailyBonusClaimedEventHandler OnDailyBonusClaimed;
    /// <summary>
    /// The day value is an int forwarded without range checks. OnOnlineTimeReceived below carries
    /// no data.
    /// </summary>
    public static void RaiseOnDailyBonusClaimed(int day) {
      if(OnDailyBonusClaimed != null)
        OnDailyBonusClaimed(day);
    }
    
    public delegate void OnlineTimeReceivedEventHandler();
    public static event OnlineTimeReceivedEventHandler OnOnlineTimeReceived;
    public static void RaiseOnOnlineTimeReceived() {
      if(OnOnlineTimeReceived != null)
        OnOnlineTimeReceived();
    }

    //// DEBUG UI ////
    public delegate void DebugLogEventHandler (string s);
    public static event DebugLogEventHandler OnDebugLog;
    /// <summary>
    /// The debug log events each pass a single string and are separate lists, so text sent to one
    /// never reaches subscribers of another.
    /// </summary>
    public static void RaiseOnDebugLog (string s) {
        if (OnDebugLog != null)
            OnDebugLog(s);
    }

    public delegate void DebugSpawnerLogEventHandler (string s);
    public static event DebugSpawnerLogEventHandler OnDebugSpawnerLog;
    public static void RaiseOnDebugSpawnerLog (string s) {
        if (OnDebugSpawnerLog != null)
            OnDebugSpawnerLog(s);
    }

    public delegate void DebugSpawnerStateLogEventHandler (string s);
    public static event DebugSpawnerStateLogEventHandler OnDebugSpawnerStateLog;
    public static void RaiseOnDebugSpawnerStateLog (string s) {
        if (OnDebugSpawnerStateLog != null)
            OnDebugSpawnerStateLog(s);
    }

    public delegate void DebugSpawnerStateLogClearEventHandler();
    /// <summary>
    /// Carries no data. It is separate from OnDebugSpawnerStateLog, so the clear and the log lines
    /// reach only their own subscribers.
    /// </summary>
    public static event DebugSpawnerStateLogClearEventHandler OnDebugSpawnerStateLogClear;
    public static void RaiseOnDebugSpawnerStateLogClear() {
        if (OnDebugSpawnerStateLogClear != null)
            OnDebugSpawnerStateLogClear();
    }
    
    public delegate void DebugGodModeEventHandler ();
    public static event DebugGodModeEventHandler OnDebugGodMode;
    public static void RaiseOnDebugGodMode() {
        if (OnDebugGodMode != null)
            OnDebugGodMode();
    }
    
    public delegate void DebugToggleGridEventHandler (bool state);
    /// <summary>
    /// The toggle events for grid and spawn pass the requested state. No previous state is kept
    /// here, so repeated raises with the same value each call the handlers.
    /// </summary>
    public static event DebugToggleGridEventHandler OnDebugToggleGrid;
    public static void RaiseOnDebugToggleGrid(bool state) {
        if (OnDebugToggleGrid != null)
            OnDebugToggleGrid(state);
    }
    
    public delegate void DebugToggleSpawnEventHandler (bool state);
    public static event DebugToggleSpawnEventHandler OnDebugToggleSpawn;
    public static void RaiseOnDebugToggleSpawn(bool state) {
        if (OnDebugToggleSpawn != null)
            OnDebugToggleSpawn(state);
    }
    
    public delegate void DebugSpawnWaveEventHandler(string id);
    /// <summary>
    /// The id is a string passed as given, and the int difficulty below is forwarded without range
    /// checks.
    /// </summary>
    public static event DebugSpawnWaveEventHandler OnDebugSpawnWave;
    public static void RaiseOnDebugSpawnWave (string id) {
        if (OnDebugSpawnWave != null)
            OnDebugSpawnWave(id);
    }
    
    public delegate void DebugDifficultyChangeEventHandler(int difficulty);
    public static event DebugDifficultyChangeEventHandler OnDebugDifficultyChange;
    public static void RaiseOnDebugDifficultyChange(int difficulty) {
        if (OnDebugDifficultyChange != null)
            OnDebugDifficultyChange(difficulty);
    }

    public delegate void DebugRefillManaEventHandler();
    public static event DebugRefillManaEventHandler OnDebugRefillMana;
    public static void RaiseOnDebugRefillMana() {
        if (OnDebugRefillMana != null)
            OnDebugRefillMana();
    }
    
    public delegate void DebugUpgradeBallistaEventHandlerEventHandler(PLAYER_BALLISTA_PARTS part);
    /// <summary>
    /// The event and method names keep the EventHandler suffix twice, and any subscriber must use
    /// the names exactly as declared. The part enum value is forwarded unchanged.
    /// </summary>
    public static event DebugUpgradeBallistaEventHandlerEventHandler OnDebugUpgradeBallistaEventHandler;
    public static void RaiseOnDebugUpgradeBallistaEventHandler(PLAYER_BALLISTA_PARTS part) {
        if (OnDebugUpgradeBallistaEventHandler != null)
            OnDebugUpgradeBallistaEventHandler(part);
    }

    public delegate void DebugUpgradeWallEventHandler();
    public static event DebugUpgradeWallEventHandler OnDebugUpgradeWall;
    public static void RaiseOnDebugUpgradeWall() {
        if (OnDebugUpgradeWall != null)
            OnDebugUpgradeWall();
    }

    public delegate void DebugZooLevelEventHandler();
    public static event DebugZooLevelEventHandler OnDebugZooLevel;
    public static void RaiseOnDebugZooLevel() {
        if (OnDebugZooLevel != null)
            OnDebugZooLevel();
    }
    
    public delegate void DebugUnlimitedManaEventHandler();
    public static event DebugUnlimitedManaEventHandler OnDebugUnlimitedMana;
    public static void RaiseOnDebugUnlimitedMana() {
        if (OnDebugUnlimitedMana != null)
            OnDebugUnlimitedMana();
    }

    /// <summary>
    /// The debug ground-weapon events match OnPlayerChangeGroundWeapon and its Success event in
    /// parameters but are separate lists. Raising a debug event reaches only debug subscribers.
    /// </summary>
    public delegate void DebugChangeGroundWeaponEventHandler(GROUND_POWER_TYPE current);
    public static event DebugChangeGroundWeaponEventHandler OnDebugChangeGroundWeapon;
    public static void RaiseOnDebugChangeGroundWeapon(GROUND_POWER_TYPE current) {
        if (OnDebugChangeGroundWeapon != null)
            OnDebugChangeGroundWeapon(current);
    }
    
    public delegate void DebugChangeGroundWeaponSuccessEventHandler(GROUND_POWER_TYPE current);
    public static event DebugChangeGroundWeaponSuccessEventHandler OnDebugChangeGroundWeaponSuccess;
    public static void RaiseOnDebugChangeGroundWeaponSuccess(GROUND_POWER_TYPE current) {
        if (OnDebugChangeGroundWeaponSuccess != null)
            OnDebugChangeGroundWeaponSuccess(current);
    }
    
    public delegate void DebugSendUserReportEventHandler();
    public static event DebugSendUserReportEventHandler OnDebugSendUserReport;
    public static void RaiseOnDebugSendUserReport() {
        if (OnDebugSendUserReport != null)
            OnDebugSendUserReport();
    }

    public delegate void DebugForceEndDayEventHandler();
    /// <summary>
    /// Parameterless like the other debug commands. Its handlers run synchronously before
    /// RaiseOnDebugForceEndDay returns, and it has no effect if nothing has subscribed.
    /// </summary>
    public static event DebugForceEndDayEventHandler OnDebugForceEndDay;
    public static void RaiseOnDebugForceEndDay() {
        if (OnDebugForceEndDay != null)
            OnDebugForceEndDay();
    }
}
