/*
 * Tracks progress on the player's active objectives (up to three slots) by listening to game
 * events and watching the run distance, then writes that progress back to storage. OnStart waits
 * one frame, then _GapInit registers the event handlers, caches the stored active objectives and
 * the current distance, and records the scene name. One frame after that, the first _DoObjectives
 * pass runs. After that, Update re-runs _DoObjectives whenever the stored distance changes, each
 * event handler changes progress on the cached entries directly, and Apply pushes every slot's
 * progress back by index. InitObjectives refills finished or empty slots with weighted random
 * picks filtered by requirement strings, and it clears the static lists that record used weapons,
 * collected boosts and entered scenes.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

public class ObjectivesManager : MonoBehaviourExtension
{
    /// <summary>
    /// Number of slots InitObjectives walks; the indices 0 to 2 go to GetCurrentObjective and
    /// SetCurrentObjective.
    /// </summary>
    private const int OBJECTIVES_MAX = 3;
    /// <summary>
    /// Static, so it outlives scene loads and new manager instances until InitObjectives clears it.
    /// _WeaponAttack_Event fills it with each distinct selected weapon, and the "noWeapon"
    /// objective reads it at the finish screen.
    /// </summary>
    private static List<StorageProperty.WeaponDetail.Weapon> _usedWeapons = new List<StorageProperty.WeaponDetail.Weapon>();
    /// <summary>
    /// Static list of distinct boost names from BOOST_COLLECT events, kept across scenes until
    /// InitObjectives; the "boostNoCollect" objective reads it.
    /// </summary>
    private static List<string> _usedBoosts = new List<string>();
    /// <summary>
    /// Static list of distinct scene names entered since the last InitObjectives; _GapInit adds to
    /// it and "enterLocationAll" counts it.
    /// </summary>
    private static List<string> _enterLocations = new List<string>();

    /// <summary>
    /// Active objective entries as last fetched from storage. It is null until _GapInit runs, which
    /// is why Update, _DoObjectives and Apply check it first. Apply writes each entry's progress
    /// back with SetCurrentObjective.
    /// </summary>
    private StorageProperty.ActiveObjectiveDetail[] _currents;
    /// <summary>
    /// Last storage distance that was seen. Update compares against it to detect movement, and
    /// _DoObjectives turns the difference into the distance gained, then moves this baseline
    /// forward.
    /// </summary>
    private double _distance;
    /// <summary>
    /// Set false when a special attack starts, and set true by any CLONE_DAMAGE while
    /// Trap_SpecialAttack.isActiveAttack. The noDamageATTACK_* objectives read it when the attack
    /// completes.
    /// </summary>
    private bool _isTakeDamageOnAttack = false;


    /// <summary>
    /// The base Start finds this override by reflection. GapInvoke then runs _GapInit after one
    /// yielded frame instead of during Start.
    /// </summary>
    public override void OnStart()
    {
        GapInvoke(_GapInit);
    }

    /// <summary>
    /// Handlers and Apply only see the array fetched last. Call this after the stored objectives
    /// are replaced (for example after InitObjectives) so later progress lands on the new entries.
    /// </summary>
    public void CacheCurrentsReload()
    {
        _currents = Reference.storage.GetCurrentObjectives();
    }


    #region Init
    /// <summary>
    /// Registers every handler with Reference.mess, then caches the objectives and distance. The
    /// first evaluation is deferred one more frame through GapInvoke.
    /// </summary>
    private void _GapInit()
    {
        Reference.mess.Listen(GameEvent.GET_BIOMASSA, _CollectBiomassa_Event);
        Reference.mess.Listen(GameEvent.EXPA, _CollectExpa_Event);

        Reference.mess.Listen(GameEvent.ARSENAL_AMMO_PURCHASED, _PurchaseAmmo_Event);
        Reference.mess.Listen(GameEvent.KILL_MONSTER, _KillMonster_Event);
        Reference.mess.Listen(GameEvent.NEW_WEAPON, _NewWeapon_Event);
        Reference.mess.Listen(GameEvent.BIOMASS_PURCHASED, _PurchaseBiomassa_Event);
        Reference.mess.Listen(GameEvent.WEAPON_ATTACK, _WeaponAttack_Event);
        Reference.mess.Listen(GameEvent.BOOST_USE, _BoostUse_Event);
        Reference.mess.Listen(GameEvent.BOOST_COLLECT, _BoostCollect_Event);
        Reference.mess.Listen(GameEvent.CLONE_COLLECT, _CloneCollect_Event);
        Reference.mess.Listen(GameEvent.CLONE_DIE, _CloneDie_Event);
        Reference.mess.Listen(GameEvent.ELEVATOR_USED, _ElevatorUse_Event);
        Reference.mess.Listen(GameEvent.CLONE_JUMP, _CloneJump_Event);
        Reference.mess.Listen(GameEvent.CLONE_DAMAGE, _CloneDamage_Event);
        Reference.mess.Listen(GameEvent.START_ATTACK_SPECIAL, _Start_AttackSpecial_Event);
        Reference.mess.Listen(GameEvent.COMPLETE_ATTACK_SPECIAL, _Complete_AttackSpecial_Event);
        Reference.mess.Listen(GameEvent.INVITATION_SEND, _InvitaionSend_Event);
        Reference.mess.Listen(GameEvent.COLLECT_FROM_MONSTER_AMMO, _CollectAmmoFromMonster_Event);

        // Handlers index into this array by slot, and Apply writes back by the same index.
        _currents = Reference.storage.GetCurrentObjectives();
        // Baseline for the distance gain, so the first _DoObjectives pass counts only distance
        // covered from this point on.
        _distance = Reference.storage.distance;

        // Each scene name is stored once, so the count "enterLocationAll" compares with is the
        // number of distinct scenes.
        if (!_enterLocations.Contains(SceneManager.GetActiveScene().name))
        {
            _enterLocations.Add(SceneManager.GetActiveScene().name);
        }

        // Runs one frame later, so objectives that depend only on the current state (rank, finish
        // screen) are checked without waiting for movement.
        GapInvoke(_DoObjectives);
    }

    /// <summary>
    /// Evaluates only on frames where the stored distance moved. Checks in _DoObjectives that do
    /// not depend on distance (finish screen, rank) therefore run only on those frames, on the
    /// first deferred pass, and in Apply.
    /// </summary>
    void Update()
    {
        if (_currents != null && Reference.storage.distance != _distance)
        {
            _DoObjectives();
        }
    }

    #endregion
    #region Util
    /// <summary>
    /// Keeps unfinished objectives and refills each slot that is empty or whose progress has
    /// reached the maximum for its stored level. It then calls RestartObjectives and Save, and
    /// clears the static used-weapon, boost and scene lists for the new round. _currents is not
    /// re-read here; CacheCurrentsReload does that.
    /// </summary>
    public void InitObjectives()
    {
        for (int i = 0; i < OBJECTIVES_MAX; i++)
        {
            StorageProperty.ActiveObjectiveDetail current = Reference.storage.GetCurrentObjective(i);

            if (current != null)
            {
                // First throws InvalidOperationException when no objective definition has this id.
                StorageProperty.ObjectiveDetail detail = Reference.storage.objectives.First(p => p.id == current.id);

                // Example: a slot at level 2 whose requirement max is 10 is refilled once its
                // progress is 10 or more; at 9.5 it is kept.
                if (current.progress >= detail.GetRequireCountMax(current.level))
                {
                    _CreateObjectives(i);
                }
            }
            else
            {
                _CreateObjectives(i);
            }
        }
        Reference.storage.RestartObjectives();
        Reference.storage.Save();

        _usedWeapons.Clear();
        _usedBoosts.Clear();
        _enterLocations.Clear();
    }

    /// <summary>
    /// Stores the picked definition in the slot with progress 0, the player's current level and the
    /// variant selector returned by _CheckVarriants.
    /// </summary>
    private void _CreateObjectives(int index)
    {
        StorageProperty.ObjectiveDetail detail = _CreateObjective();
        Reference.storage.SetCurrentObjective(index, detail.id, 0, Reference.storage.level, _CheckVarriants(detail.varriants, detail.requires));
    }

    #endregion
    #region Create

    /// <summary>
    /// Roulette-wheel pick weighted by each definition's chance. Candidates are definitions that
    /// are not already active in any slot and that pass _CheckRequires. The slot being refilled
    /// still holds its previous entry here, because SetCurrentObjective runs afterwards, so the
    /// outgoing objective is excluded too. validObjectives is a deferred LINQ query, so the filter
    /// is re-run for Sum, the loop, Any and First.
    /// </summary>
    private StorageProperty.ObjectiveDetail _CreateObjective()
    {
        StorageProperty.ActiveObjectiveDetail[] currents = Reference.storage.GetCurrentObjectives();
        IEnumerable<StorageProperty.ObjectiveDetail> validObjectives = Reference.storage.objectives.Where(p => !currents.Any(c => p.id == c.id) && _CheckRequires(p.requires));

        // Example: chances 2, 3 and 5 give a total of 10. With Random.value 0.45, max is 4.5; the
        // running sum goes 2 (not above), then 5 (above), so the second definition is returned.
        float max = UnityEngine.Random.value * validObjectives.Sum(p => p.chance);
        float sum = 0;
        foreach (var p in validObjectives)
        {
            sum += p.chance;
            if (sum > max)
            {
                return p;
            }
        }
        // Random.value can be exactly 1, which makes max equal the total; the strict comparison
        // then never succeeds and the first candidate is used. Null is returned only when nothing
        // qualifies.
        if (validObjectives.Any())
        {
            return validObjectives.First();
        }
        return null;
    }

    public static int _CheckVarriants(string[] varriants, string[] requires)
    {
        foreach (var target in requires)
        {
            if (target.StartsWith("@"))
            {
                string[] args = target.Split(':');
                switch (args[0])
                {
                    case "@SELECT":
                        if (args[1] == "haveWeapon")
                        {
                            // Enum.Parse throws ArgumentException if a variant's last segment is
                            // not a Weapon member name. Variants naming weapons the player does
                            // not own are dropped here.
                            StorageProperty.WeaponDetail.Weapon[] availables = varriants.Select(p => (StorageProperty.WeaponDetail.Weapon)Enum.Parse(typeof(StorageProperty.WeaponDetail.Weapon), p.Split(':').Last())).Where(p => Reference.storage.haveWeapons != null && Reference.storage.haveWeapons.Any(n => n == p)).ToArray();
                            if (availables.Length > 0)
                            {
                                string random = availables[UnityEngine.Random.Range(0, availables.Length)].ToString();

                                for (int i = 0; i < varriants.Length; i++)
                                {
                                    if (varriants[i].Split(':').Last() == random)
                                    {
                                        return i;
                                    }
                                }
                            }
                        }
                        else if (args[1] == "haveBoost")
                        {
                            StorageProperty.ItemDetail[] availables = Reference.storage.gameItems.Where(p => p.isActive && p.isShopEnable && Reference.storage.level >= p.requireLevel).ToArray();
                            if (availables.Length > 0)
                            {
                                string random = availables[UnityEngine.Random.Range(0, availables.Length)].ToString();

                                for (int i = 0; i < varriants.Length; i++)
                                {
                                    if (varriants[i].Split(':').Last() == random)
                                    {
                                        return i;
                                    }
                                }
                            }
                        }
                        break;
                }
            }
        }
        // Fallback when no "@SELECT" entry yields an index: a large random number.
        return UnityEngine.Random.Range(0, int.MaxValue);
    }

    /// <summary>
    /// Returns true only when every entry not starting with "@" passes; "@" entries are left to
    /// _CheckVarriants. Each entry has the form "KEY:arg". A missing or non-numeric arg gives
    /// argNum 0, and a missing arg gives an empty argStr. Unknown keys pass, and an empty array
    /// passes.
    /// </summary>
    public static bool _CheckRequires(string[] requires)
    {
        foreach (var target in requires)
        {
            if (!target.StartsWith("@"))
            {
                string[] args = target.Split(':');

                int argNum = 0;
                if (args.Length >= 2)
                {
                    // TryParse leaves argNum at 0 on failure, so "HAVE_LEVEL:x" passes for any
                    // level of zero or more.
                    int.TryParse(args[1], out argNum);
                }

                string argStr = string.Empty;
                if (args.Length >= 2)
                {
                    argStr = args[1];
                }

                switch (args[0])
                {
                    // Example: "HAVE_LEVEL:5" fails for a player at level 4 and passes at level 5.
                    case "HAVE_LEVEL":
                        if (Reference.storage.level < argNum)
                        {
                            return false;
                        }
                        break;
                    // "any" needs at least one owned weapon. Otherwise the arg is a '|'-separated
                    // list such as "A|B", and the check passes if an owned weapon's name equals
                    // any entry. A null owned list fails.
                    case "HAVE_WEAPON":
                        if (argStr == "any")
                        {
                            if(Reference.storage.haveWeapons == null || Reference.storage.haveWeapons.Length == 0)
                            {
                                return false;
                            }
                        }
                        else
                        {
                            bool isHaveAny = false;
                            string[] array = argStr.Split('|');
                            foreach (var argOr in array)
                            {
                                if (Reference.storage.haveWeapons != null && Reference.storage.haveWeapons.Any(p => p.ToString() == argOr))
                                {
                                    isHaveAny = true;
                                    break;
                                }
                            }
                            if (!isHaveAny)
                            {
                                return false;
                            }
                        }
                        break;
                    // A location that GetLocationDetail does not find counts as required level 0,
                    // so it always passes.
                    case "OPEN_LOCATION":
                        StorageProperty.LocationDetail location = Reference.storage.GetLocationDetail(argStr);
                        int requireLevel = location != null ? location.requiredPersonaLevel : 0;
                        if (Reference.storage.level < requireLevel)
                        {
                            return false;
                        }
                        break;
                    // Uses the current level's spawnable ammunition weapons: "any" needs at least
                    // one, and a weapon name needs a detail whose weapon matches it.
                    case "SPAWN_AMMO":
                        StorageProperty.WeaponDetail[] details = Reference.level.GetAllVarriantsForSpawnAmmunition();
                        if (argStr == "any")
                        {
                            if (details.Length == 0)
                            {
                                return false;
                            }
                        }
                        else if (!details.Any(p => p.weapon.ToString() == argStr))
                        {
                            return false;
                        }
                        break;
                    // Only the "any" form is checked. It fails if any owned weapon is received as
                    // PREMIUM; with no owned-weapon list it passes.
                    case "NOT_HAVE_PREMIUM_WEAPON":
                        if (argStr == "any" && Reference.storage.haveWeapons != null)
                        {
                            if (Reference.storage.haveWeapons.Any(p => Reference.storage.GetWeaponDetail(p).typeOfReceining == StorageProperty.WeaponDetail.TypeOfReceining.PREMIUM))
                            {
                                return false;
                            }
                        }
							break;
						// A boost counts as available when it is active, enabled in the shop and
						// its requireLevel is at most the player's level. "any" needs one such
						// boost; otherwise the '|'-separated names are matched against p.name.
						case "HAVE_BOOST":
							StorageProperty.ItemDetail[] availableBoosts = Reference.storage.gameItems.Where(p => p.isActive && p.isShopEnable && Reference.storage.level >= p.requireLevel).ToArray();
							if (argStr == "any")
							{
								if (availableBoosts.Length == 0)
								{
									return false;
								}
							}
							else
							{
								bool isHaveAny = false;
								string[] array = argStr.Split('|');
								foreach (var argOr in array)
								{
									if (availableBoosts.Any(p => p.name == argOr))
									{
										isHaveAny = true;
										break;
									}
								}
								if (!isHaveAny)
								{
									return false;
								}
							}
							break;
					}
            }
        }
        return true;
    }
    #endregion
    #region Processing
    /// <summary>
    /// Recomputes progress for every slot. Distance-type ids ("distance" prefix) that are still
    /// below their requirement take the branch that adds distance. Every other id, including
    /// completed distance ones, goes to the second switch. That switch handles checks based on
    /// current state: rank, finish screen, and counts of used or entered items.
    /// </summary>
    private void _DoObjectives()
    {
        if (_currents != null)
        {
            // The gain is clamped to be non-negative. Example: a baseline of 200 and stored
            // distance 250 add 50. If the stored distance drops to 0, nothing is added, but the
            // baseline still moves to 0.
            float deltaDistance = Mathf.Clamp((float)(Reference.storage.distance - _distance), 0, float.MaxValue);
            _distance = Reference.storage.distance;

            StorageProperty.ObjectiveDetail[] details = Reference.storage.objectives;

            for (int i = 0; i < _currents.Length; i++)
            {
                StorageProperty.ActiveObjectiveDetail current = _currents[i];
                StorageProperty.ObjectiveDetail detail = details.First(p => p.id == current.id);
                // require is the level's maximum progress. offset is a second level-dependent
                // value, used as the upper bound of a distance window or as a clone count below.
                float require = detail.GetRequireCountMax(current.level);
                float offset = detail.GetRequireCountMaxOffset(current.level);

                if (current.progress < require && current.id.StartsWith("distance"))
                {
                    switch (current.id)
                    {
                        case "distanceBetween":
                            // Completes at once, but only while the FinishScreen page is active
                            // and the distance is within [require, offset]. Example: require 500,
                            // offset 600 and distance 550 set progress to 500; a distance of 650
                            // leaves it unchanged.
                            if (_distance >= require && _distance <= offset && Reference.gui.IsActivatePage("FinishScreen"))
                            {
                                current.progress = require;
                            }
                            break;
                        case "distanceWithCloneCount":
                            // Distance counts only while the number of live Persona instances is
                            // at least offset rounded down; for example, offset 3.7 needs 3
                            // clones.
                            if (Persona.instCounter.Count >= Mathf.FloorToInt(offset))
                            {
                                current.progress += deltaDistance;
                            }
                            break;
                        case "distanceLocation":
                            string varriant = detail.GetBasedOnRandomVarriants(current.rand);
                            // The chosen variant begins with "objectives_"; the text after that
                            // prefix is compared with the loaded level's name.
                            string locationName = varriant.Substring("objectives_".Length);
                            if (locationName == Application.loadedLevelName)
                            {
                                current.progress += deltaDistance;
                            }
                            break;
                        case "distanceWithoutWeapon":
                            // Distance counts only on frames where no weapon is selected.
                            if (Reference.level.selectedWeapon == StorageProperty.WeaponDetail.Weapon.Nothing)
                            {
                                current.progress += deltaDistance;
                            }
                            break;
                        case "distanceNoDamage":
                            // Grows freely here; _CloneDamage_Event resets it to 0 on damage taken
                            // before it is complete.
                            current.progress += deltaDistance;
                            break;
                        default:
                            current.progress += deltaDistance;
                            break;
                    }
                }
                else
                {
                    switch (current.id)
                    {
                        // A rank of 0 is ignored. Otherwise the objective completes when the
                        // session rank is at or better than require; for example, require 10 and
                        // rank 7 complete it.
                        case "leaderPosition":
                            int rank = SocialStorage.Instance.SessionUserRank;
                            if (rank != 0)
                            {
                                if (current.progress < require && rank <= require)
                                {
                                    current.progress = require;
                                }
                            }
                            break;
                        case "noWeapon":
                            // Completes at the finish screen if the weapon named by the chosen
                            // variant was never in the static used list since the last
                            // InitObjectives.
                            StorageProperty.WeaponDetail.Weapon target = (StorageProperty.WeaponDetail.Weapon)Enum.Parse(typeof(StorageProperty.WeaponDetail.Weapon), detail.GetBasedOnRandomVarriants(current.rand).Split(':').Last());
                            if (!_usedWeapons.Contains(target) && Reference.gui.IsActivatePage("FinishScreen"))
                            {
                                current.progress = require;
                            }
                            break;
                        case "boostNoCollect":
                            string target1 = detail.GetBasedOnRandomVarriants(current.rand).Split(':').Last();
                            // Same rule for boosts: completes at the finish screen if the chosen
                            // boost name was never collected.
                            if (!_usedBoosts.Contains(target1) && Reference.gui.IsActivatePage("FinishScreen"))
                            {
                                current.progress = require;
                            }
                            break;
                        case "enterLocationAll":
                            if (current.progress < _enterLocations.Count)
                            {
                                // Progress becomes the number of entered scenes listed in the
                                // variants. It is recomputed only while progress is below the
                                // total number of entered scenes. Example: variants L1, L2, L3
                                // with L1 and L2 entered give 2.
                                current.progress = _enterLocations.Where(p => detail.varriants.Any(n => n == p)).Count();
                            }
                            break;
                        default:
                            if (current.id.StartsWith("lowAmmo"))
                            {
                                if (Reference.gui.IsActivatePage("FinishScreen"))
                                {
                                    // The weapon is taken from the id suffix after "lowAmmo". At
                                    // the finish screen the objective completes when that weapon's
                                    // stored ammunition is at least require.
                                    StorageProperty.WeaponDetail.Weapon targetWeapon = (StorageProperty.WeaponDetail.Weapon)Enum.Parse(typeof(StorageProperty.WeaponDetail.Weapon), current.id.Substring("lowAmmo".Length));
                                    if (Reference.storage.GetWeaponAmmunition(targetWeapon) >= require)
                                    {
                                        current.progress = require;
                                    }
                                }
                            }
                            break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Event handlers walk every slot and match on the id. Payload fields are read by key and
    /// unboxed, so each cast must match the boxed type exactly or it throws InvalidCastException.
    /// Here the count of collected biomass adds to "collectCountBiomassa".
    /// </summary>
    private void _CollectBiomassa_Event(MessageEvent e)
    {
        int count = (int)e["count"];

        for (int i = 0; i < _currents.Length; i++)
        {
            StorageProperty.ActiveObjectiveDetail current = _currents[i];

            switch (current.id)
            {
                case "collectCountBiomassa":
                    current.progress += count;
                    break;
            }
        }
    }

    private void _CollectExpa_Event(MessageEvent e)
    {
        // The expa payload must be a boxed float.
        float expa = (float)e["expa"];

        for (int i = 0; i < _currents.Length; i++)
        {
            StorageProperty.ActiveObjectiveDetail current = _currents[i];

            switch (current.id)
            {
                case "collectCountExpa":
                    current.progress += expa;
                    break;
            }
        }
    }

    /// <summary>
    /// "spendOnAmmoCount" adds the purchase cost. "buyAmmo&lt;Weapon&gt;" adds the bought count
    /// when the bought weapon shares the named weapon's ammunitionIndex. Example: if A and B both
    /// use index 2, buying 30 rounds for B adds 30 to "buyAmmoA".
    /// </summary>
    private void _PurchaseAmmo_Event(MessageEvent e)
    {
        for (int i = 0; i < _currents.Length; i++)
        {
            StorageProperty.ActiveObjectiveDetail current = _currents[i];

            switch (current.id)
            {
                case "spendOnAmmoCount":
                    current.progress += (int)e["cost"];
                    break;
                default:
                    if (current.id.StartsWith("buyAmmo"))
                    {
                        StorageProperty.WeaponDetail.Weapon weaponBuy = (StorageProperty.WeaponDetail.Weapon)e["weaponType"];
                        StorageProperty.WeaponDetail.Weapon weaponRequire = (StorageProperty.WeaponDetail.Weapon)Enum.Parse(typeof(StorageProperty.WeaponDetail.Weapon), current.id.Substring("buyAmmo".Length));
                        StorageProperty.WeaponDetail weaponDetailBuy = Reference.storage.GetWeaponDetail(weaponBuy);
                        StorageProperty.WeaponDetail weaponDetailRequire = Reference.storage.GetWeaponDetail(weaponRequire);
                        if (weaponDetailRequire.ammunitionIndex == weaponDetailBuy.ammunitionIndex)
                        {
							current.progress += (int)e["count"];
						}
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// All ids start with "kill". killWithWeapon and killWithoutWeapon depend on the selected
    /// weapon: the Dron forms need type "Dron", while the Mutant forms count a kill of any type.
    /// "killAttack&lt;Type&gt;" counts only during an active special attack. Any other
    /// "kill&lt;Type&gt;" needs an exact type match. Because the prefixed forms are tested first,
    /// they never reach the suffix comparison.
    /// </summary>
    private void _KillMonster_Event(MessageEvent e)
    {
        string type = (string)e["type"];

        for (int i = 0; i < _currents.Length; i++)
        {
            StorageProperty.ActiveObjectiveDetail current = _currents[i];

            if (current.id.StartsWith("kill"))
            {
                if (current.id.StartsWith("killWithWeapon"))
                {
                    StorageProperty.ObjectiveDetail detail = Reference.storage.objectives.First(p => p.id == current.id);
                    // The required weapon comes from the variant chosen by rand; its last ':'
                    // segment must name a Weapon member.
                    StorageProperty.WeaponDetail.Weapon target = (StorageProperty.WeaponDetail.Weapon)Enum.Parse(typeof(StorageProperty.WeaponDetail.Weapon), detail.GetBasedOnRandomVarriants(current.rand).Split(':').Last());
                    if (Reference.level.selectedWeapon == target)
                    {
                        if (current.id == "killWithWeaponDron" && type == "Dron")
                        {
                            current.progress += 1;
                        }
                        else if (current.id == "killWithWeaponMutant")
                        {
                            current.progress += 1;
                        }
                    }
                }
                else if (current.id.StartsWith("killWithoutWeapon"))
                {
                    if (Reference.level.selectedWeapon == StorageProperty.WeaponDetail.Weapon.Nothing)
                    {
                        if (current.id == "killWithoutWeaponDron" && type == "Dron")
                        {
                            current.progress += 1;
                        }
                        else if (current.id == "killWithoutWeaponMutant")
                        {
                            current.progress += 1;
                        }
                    }
                }
                else if (current.id.StartsWith("killAttack"))
                {
                    string targetType = current.id.Substring("killAttack".Length);
                    if (Trap_SpecialAttack.isActiveAttack && targetType == type)
                    {
                        current.progress += 1;
                    }
                }
                else if (current.id.Substring("kill".Length) == type)
                {
                    current.progress += 1;
                }
            }
        }
    }

    /// <summary>
    /// "buyPremiumWeapon" completes on any NEW_WEAPON event once any owned weapon is PREMIUM,
    /// including one that was owned earlier.
    /// </summary>
    private void _NewWeapon_Event(MessageEvent e)
    {
        for (int i = 0; i < _currents.Length; i++)
        {
            StorageProperty.ActiveObjectiveDetail current = _currents[i];

            if (current.id == "buyPremiumWeapon" && Reference.storage.haveWeapons != null)
            {
                if (Reference.storage.haveWeapons.Any(p => Reference.storage.GetWeaponDetail(p).typeOfReceining == StorageProperty.WeaponDetail.TypeOfReceining.PREMIUM))
                {
                    StorageProperty.ObjectiveDetail detail = Reference.storage.objectives.First(p => p.id == current.id);
                    current.progress = detail.GetRequireCountMax(current.level);
                }
            }
        }
    }

    private void _PurchaseBiomassa_Event(MessageEvent e)
    {
        for (int i = 0; i < _currents.Length; i++)
        {
            StorageProperty.ActiveObjectiveDetail current = _currents[i];

            switch (current.id)
            {
                // Any biomass purchase completes the objective at once.
                case "buyBiomassa":
                    StorageProperty.ObjectiveDetail detail = Reference.storage.objectives.First(p => p.id == current.id);
                    current.progress = detail.GetRequireCountMax(current.level);
                    break;
            }
        }
    }

    private void _CloneCollect_Event(MessageEvent e)
    {
        for (int i = 0; i < _currents.Length; i++)
        {
            StorageProperty.ActiveObjectiveDetail current = _currents[i];

            switch (current.id)
            {
                // One per CLONE_COLLECT event.
                case "salvationCloneCount":
                    current.progress++;
                    break;
            }
        }
    }

    /// <summary>
    /// "lostCloneCount" counts deaths. "dieDistanceBetween" completes when _distance is within
    /// [require, offset]; _distance is the value from the last _DoObjectives pass, not the live
    /// stored distance. "dieFrom&lt;target&gt;" reads the state message and special type and counts
    /// only when the message is non-null.
    /// </summary>
    private void _CloneDie_Event(MessageEvent e)
    {
        for (int i = 0; i < _currents.Length; i++)
        {
            StorageProperty.ActiveObjectiveDetail current = _currents[i];

            switch (current.id)
            {
                case "lostCloneCount":
                    current.progress += 1;
                    break;
                case "dieDistanceBetween":
                    StorageProperty.ObjectiveDetail detail = Reference.storage.objectives.First(p => p.id == current.id);
                    float require = detail.GetRequireCountMax(current.level);
                    float offset = detail.GetRequireCountMaxOffset(current.level);
                    if (_distance >= require && _distance <= offset)
                    {
                        current.progress = require;
                    }
                    break;
                default:
                    if (current.id.StartsWith("dieFrom"))
                    {
                        string msg = (string)e["state"];
                        DamageZone.SpecialType type = (DamageZone.SpecialType)e["type"];

                        if (msg != null)
                        {
                            string target = current.id.Substring("dieFrom".Length);
                            // A state of the form "DEATH_<target>" matches by suffix. The
                            // special-type checks that follow are independent of it, so they run
                            // even when the suffix already matched.
                            if (msg.StartsWith("DEATH_") && target == msg.Substring("DEATH_".Length))
                            {
                                current.progress += 1;
                            }
                            if (type == DamageZone.SpecialType.EAT_MUTANT && target == "EAT_MUTANT")
                            {
                                current.progress += 1;
                            }
                            else if (type == DamageZone.SpecialType.DRON && target == "DRON")
                            {
                                current.progress += 1;
                            }
                            else if (type == DamageZone.SpecialType.DOCTOR_EVIL && target == "DOCTOR_EVIL")
                            {
                                current.progress += 1;
                            }
                            else if (type == DamageZone.SpecialType.BOMB_WORM && target == "BOMB_WORM")
                            {
                                current.progress += 1;
                            }
                            else if (target == "ATTACK_MUTANT")
                            {
                                // ATTACK_MUTANT and ATTACK_DRON count a death only during an
                                // active special attack whose first attack type matches.
                                if(Trap_SpecialAttack.isActiveAttack && Trap_SpecialAttack.GetFirstTypeAttack() == Trap_SpecialAttack.TypeAttack.SPECIAL)
                                {
                                    current.progress += 1;
                                }
                            }
                            else if (target == "ATTACK_DRON")
                            {
                                if (Trap_SpecialAttack.isActiveAttack && Trap_SpecialAttack.GetFirstTypeAttack() == Trap_SpecialAttack.TypeAttack.DRON)
                                {
                                    current.progress += 1;
                                }
                            }
                        }
                    }
                    break;
            }
        }
    }

    private void _CloneJump_Event(MessageEvent e)
    {
        for (int i = 0; i < _currents.Length; i++)
        {
            StorageProperty.ActiveObjectiveDetail current = _currents[i];

            switch (current.id)
            {
                // One per CLONE_JUMP event.
                case "cloneJumpCount":
                    current.progress++;
                    break;
            }
        }
    }

    /// <summary>
    /// Any damage during an active special attack sets the no-damage flag. An incomplete
    /// "distanceNoDamage" goes back to 0. "onlyDamageFrom&lt;target&gt;" adds the hit's power when
    /// the source named by "DEATH_"/"DAMAGE_" or the special type matches, and it resets to 0 on a
    /// fatal hit. Example: two non-fatal DRON hits of power 5 give 10, and a fatal DRON hit then
    /// gives 0.
    /// </summary>
    private void _CloneDamage_Event(MessageEvent e)
    {
        if(Trap_SpecialAttack.isActiveAttack)
        {
            _isTakeDamageOnAttack = true;
        }

        for (int i = 0; i < _currents.Length; i++)
        {
            StorageProperty.ActiveObjectiveDetail current = _currents[i];
            if (current.id == "distanceNoDamage")
            {
                StorageProperty.ObjectiveDetail detail = Reference.storage.objectives.First(p => p.id == current.id);
                // Once the requirement is reached, damage no longer resets the objective.
                if (current.progress < detail.GetRequireCountMax(current.level))
                {
                    current.progress = 0;
                }
            }
            else if (current.id.StartsWith("onlyDamageFrom"))
            {
                string msg = (string)e["state"];
                string srcType = null;
                if (msg.StartsWith("DEATH_"))
                {
                    srcType = msg.Substring("DEATH_".Length);
                }
                else if (msg.StartsWith("DAMAGE_"))
                {
                    srcType = msg.Substring("DAMAGE_".Length);
                }
                DamageZone.SpecialType type = (DamageZone.SpecialType)e["type"];
                string target = current.id.Substring("onlyDamageFrom".Length);
                bool isDie = (bool)e["isDie"];
                float power = (float)e["power"];
                if (srcType != null && target == srcType)
                {
                    current.progress = isDie ? 0 : current.progress + power;
                }
                if (type == DamageZone.SpecialType.EAT_MUTANT && target == "EAT_MUTANT")
                {
                    current.progress = isDie ? 0 : current.progress + power;
                }
                else if (type == DamageZone.SpecialType.DRON && target == "DRON")
                {
                    current.progress = isDie ? 0 : current.progress + power;
                }
                else if (type == DamageZone.SpecialType.DOCTOR_EVIL && target == "DOCTOR_EVIL")
                {
                    current.progress = isDie ? 0 : current.progress + power;
                }
                else if (type == DamageZone.SpecialType.BOMB_WORM && target == "BOMB_WORM")
                {
                    current.progress = isDie ? 0 : current.progress + power;
                }
            }
        }
    }

    private void _ElevatorUse_Event(MessageEvent e)
    {
        for (int i = 0; i < _currents.Length; i++)
        {
            StorageProperty.ActiveObjectiveDetail current = _currents[i];

            switch (current.id)
            {
                // One per elevator use.
                case "useEndPlace":
                    current.progress++;
                    break;
            }
        }
    }

    /// <summary>
    /// Clears the flag at the start of each special attack, so every attack is judged only on
    /// damage taken while it lasts.
    /// </summary>
    private void _Start_AttackSpecial_Event(MessageEvent e)
    {
        _isTakeDamageOnAttack = false;
    }

    private void _InvitaionSend_Event(MessageEvent e)
    {
        for (int i = 0; i < _currents.Length; i++)
        {
            StorageProperty.ActiveObjectiveDetail current = _currents[i];

            switch (current.id)
            {
                // Sending any invitation completes the objective.
                case "inviteFriend":
                    StorageProperty.ObjectiveDetail detail = Reference.storage.objectives.First(p => p.id == current.id);
                    current.progress = detail.GetRequireCountMax(current.level);
                    break;
            }
        }
    }

    private void _CollectAmmoFromMonster_Event(MessageEvent e)
    {
        for (int i = 0; i < _currents.Length; i++)
        {
            StorageProperty.ActiveObjectiveDetail current = _currents[i];

            switch (current.id)
            {
                // Adds the ammo count picked up from a monster.
                case "collectAmmo":
                    current.progress += (int)e["count"];
                    break;
            }
        }
    }

    private void _Complete_AttackSpecial_Event(MessageEvent e)
    {
        for (int i = 0; i < _currents.Length; i++)
        {
            StorageProperty.ActiveObjectiveDetail current = _currents[i];

            switch (current.id)
            {
                // The "_AT" ids are counted the same way as the plain ones here: one per completed
                // attack of the matching type.
                case "completeATTACK_MUTANT":
                case "completeATTACK_MUTANT_AT":
                    if ((Trap_SpecialAttack.TypeAttack)e["type"] == Trap_SpecialAttack.TypeAttack.SPECIAL)
                    {
                        current.progress++;
                    }
                    break;
                case "completeATTACK_DRON":
                case "completeATTACK_DRON_AT":
                    if ((Trap_SpecialAttack.TypeAttack)e["type"] == Trap_SpecialAttack.TypeAttack.DRON)
                    {
                        current.progress++;
                    }
                    break;
                        // Counts a completed attack of the matching type only if no CLONE_DAMAGE
                        // arrived during it, based on the flag reset at its start.
                        case "noDamageATTACK_MUTANT":
                            if(!_isTakeDamageOnAttack && (Trap_SpecialAttack.TypeAttack)e["type"] == Trap_SpecialAttack.TypeAttack.SPECIAL)
                            {
                                current.progress++;
                            }
                            break;
                        case "noDamageATTACK_DRON":
                            if (!_isTakeDamageOnAttack && (Trap_SpecialAttack.TypeAttack)e["type"] == Trap_SpecialAttack.TypeAttack.DRON)
                            {
                                current.progress++;
                            }
                            break;
            }
        }
    }

    private void _BoostCollect_Event(MessageEvent e)
    {
        // The name is recorded before the loop, so "boostNoCollect" sees it even if no slot
        // matches.
        string name = (string)e["name"];
        if (!_usedBoosts.Contains(name))
        {
            _usedBoosts.Add(name);
        }
        for (int i = 0; i < _currents.Length; i++)
        {
            StorageProperty.ActiveObjectiveDetail current = _currents[i];

            switch (current.id)
            {
                case "boostCollect":
                    StorageProperty.ObjectiveDetail detail = Reference.storage.objectives.First(p => p.id == current.id);
                    // Counts only pickups whose name equals the last ':' segment of the chosen
                    // variant.
                    string target = detail.GetBasedOnRandomVarriants(current.rand).Split(':').Last();
                    if (target == name)
                    {
                        current.progress++;
                    }
                    break;
            }
        }
    }

    private void _BoostUse_Event(MessageEvent e)
    {
        string name = (string)e["name"];
        bool isCollect = (bool)e["isCollect"];

        // Only uses whose isCollect flag is false are counted. "boostUse" completes on the first
        // such use, and "boostUseCount" counts uses of the chosen boost name.
        if (!isCollect)
        {
            for (int i = 0; i < _currents.Length; i++)
            {
                StorageProperty.ActiveObjectiveDetail current = _currents[i];

                switch (current.id)
                {
                    case "boostUse":
                        StorageProperty.ObjectiveDetail detail1 = Reference.storage.objectives.First(p => p.id == current.id);
                        current.progress = detail1.GetRequireCountMax(current.level);
                        break;
                    case "boostUseCount":
                        StorageProperty.ObjectiveDetail detail = Reference.storage.objectives.First(p => p.id == current.id);
                        string target = detail.GetBasedOnRandomVarriants(current.rand).Split(':').Last();
                        if (target == name)
                        {
                            current.progress++;
                        }
                        break;
                }
            }
        }
    }

    private void _WeaponAttack_Event(MessageEvent e)
    {
        // Records the weapon selected at the moment of each attack; Nothing is never added, and
        // each weapon is added once.
        StorageProperty.WeaponDetail.Weapon weapon = Reference.level.selectedWeapon;
        if (weapon != StorageProperty.WeaponDetail.Weapon.Nothing && !_usedWeapons.Contains(weapon))
        {
            _usedWeapons.Add(weapon);
        }
    }
    #endregion
    #region Util
    /// <summary>
    /// Runs one last _DoObjectives pass so any pending distance and finish-screen checks are
    /// counted, then writes each slot's progress to storage by index. Save is not called here.
    /// </summary>
    public void Apply()
    {
        if (_currents != null)
        {
            _DoObjectives();

            for (int i = 0; i < _currents.Length; i++)
            {
                Reference.storage.SetCurrentObjective(i, _currents[i].progress);
            }
        }
    }


    #endregion
}
