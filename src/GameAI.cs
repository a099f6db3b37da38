/*
 * Runs the computer players' decisions each unpaused frame. Each player's timer counts down; when
 * it expires for players above 1, or for player 1 with autobuild on, the code refreshes shared
 * stats, picks a module to build, and for players above 1 starts a random upgrade. It also
 * sometimes places a solar module and rolls for unit abilities. If stats were refreshed that
 * frame, UpdateTargeting then sends fleets to attack or reinforce. Expired timers are reset only
 * after that, because UpdateTargeting reads playerAITime <= 0 to tell which players are acting
 * this frame.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameAI : MonoBehaviour {

	public GameController game;
	public float playerAITimeMax;
	public bool statsUpdated;
	private int[,] playerModules;
	private int[] playerModulesBuilding, playerSolarModulesBuilding;

	void Update(){
		if (game.paused){
			return;
		}
		if (game.debugMode == 1){
			CodeProfiler.Begin("AI");
		}
		// Cleared each frame so UpdateStats runs at most once per frame, shared by every player
		// whose timer expired.
		statsUpdated = false;
		for (int i = 1; i <= game.players; i++){
			if (i==1 || game.playerActive[i]){
				game.playerAITime[i] -= Time.deltaTime;
				if (game.playerAITime[i] <= 0f){
					if (i > 1 || game.autobuildActive){
						//Update our stats
						if (!statsUpdated){
							// Must come before the scoring below, because playerModules is
							// allocated inside UpdateStats.
							UpdateStats();
						}
						//Decide what to build
						float[] score = new float[6];
						float total = 0;
						for (int j = 1; j <= 5; j++){
							// Columns j, j+5 and j+10 hold three tiers of one category, weighted
							// 1, 2 and 4. For example, three tier-1 modules and one tier-2 module
							// in category 1 give a score of 5.
							score[j] = playerModules[i,j] + playerModules[i,j+5]*2 + playerModules[i,j+10]*4;
							total += score[j];
						}
						for (int j = 1; j <= 5; j++){
							// Turns each category's share into (1 - share) * priority, so scarce,
							// high-priority categories score highest. For example, a score of 5
							// out of a total of 10 with priority 2 gives 1.
							score[j] = (1f-score[j]/total) * game.playerBuildPriority[i,j];
						}
						int best = 0;
						float bestScore = 0;
						for (int j = 1; j <= 5; j++){
							// Only categories with an upgrade level above 0 qualify, and category
							// 2 is taken only while its count is below a third of its priority.
							if (score[j] > bestScore && game.upgradeLevel[j,i] > 0){
								if (j!=2 || playerModules[i,2] < game.playerBuildPriority[i,2]/3f){
									bestScore = score[j];
									best = j;
								}
							}
						}
						// Players above 1 get a fixed opening: category 2 until the weighted total
						// reaches 4, then category 3 at exactly 4.
						if (total < 4 && i != 1){
							best = 2;
						}else if (total == 4 && i != 1){
							best = 3;
						}else if (playerModules[i,best+10]*2+1 < playerModules[i,best+5] && playerModules[i,best+5] > 1 &&
							game.upgradeLevel[best,i] > 2){
							// Picks tier 3 when tier-2 modules outnumber twice the tier-3 count
							// plus one. For example, 4 tier-2 and 1 tier-3 give 3 < 4.
							best += 10;
						}else if (playerModules[i,best+5]*2+1 < playerModules[i,best] && playerModules[i,best] > 1 &&
						    game.upgradeLevel[best,i] > 1){
							// Applies the same rule to tier 2 against tier 1, but needs an upgrade
							// level above 1.
							best += 5;
						}
						// Builds when metal passes 10% of storage, scaled up by the storage
						// upgrade, while under 10% of the weighted total is under construction, or
						// whenever nothing is under construction. For example, storage 1000 at
						// upgrade level 2 with benefit 0.5 gives a threshold of 200.
						if ((game.playerMetal[i] > (game.playerMetalStorage[i] * (0.1f*(1f+game.upgradeLevel[(int)GameController.upgradeName.storage,i]*game.upgradeBenefit[(int)GameController.upgradeName.storage]))) &&
							playerModulesBuilding[i]/total < 0.1f) || playerModulesBuilding[i] == 0){
							game.BuildModuleAI(i,best);
						}
						if (i > 1){
							// The integer Range excludes its maximum, so the upgrade index is 1 to
							// 14.
							game.panelUpgrade.StartUpgrade(UnityEngine.Random.Range(1,15),i);
						}
						// A 1-in-20 roll, allowed only while this player has no solar module under
						// construction.
						if (UnityEngine.Random.Range(0,20) == 0 && playerSolarModulesBuilding[i] == 0){ 
							total = 0;
							for (int j = 1; j <= 5; j++){
								score[j] = playerModules[i,j+15];
								total += score[j];
							}
							for (int j = 1; j <= 5; j++){
								// The total==0 guard keeps the division finite when the player
								// owns no solar modules.
								score[j] = (1f-score[j]/(total==0 ? 1:total)) * game.playerBuildPriority[i,j];
							}
							best = 0;
							bestScore = 0;
							for (int j = 1; j <= 5; j++){
								// A category only qualifies for a solar module at upgrade level 4.
								if (score[j] > bestScore && game.upgradeLevel[j,i] == 4){
									if (j!=2 || playerModules[i,2] < game.playerBuildPriority[i,2]/3f){
										bestScore = score[j];
										best = j;
									}
								}
							}
							// If no category qualified, best stays at 15, and the best > 15 check
							// below skips placement.
							best += 15;
							List<Vector3> stars = game.GetPlayerStars(i,true);
							if (stars.Count > 0 && best > 15){
								int star = (int)stars[UnityEngine.Random.Range(0,stars.Count)].x;
								float mostThreat = 0;
								// Takes ten random samples from the star list. Type 20 keeps the
								// sample with the largest y+z. Other types take the first sample
								// with y+z equal to 0 and set j=10 to stop. If nothing matches,
								// the random star chosen above is used.
								for (int j = 0; j < 10; j++){
									int k = UnityEngine.Random.Range(0,stars.Count);
									if (best == 20){
										if (stars[k].y + stars[k].z > mostThreat){
											star = (int)stars[k].x;
											mostThreat = stars[k].y + stars[k].z;
										}
									}
									if (best != 20){
										if (stars[k].y + stars[k].z == 0){
											star = (int)stars[k].x;
											j = 10;
										}
									}
								}
								game.stars[star].AddModule(best, true);
							}
						}
						// Range(0,100) yields 0 to 99, so a check value of 99 or more always
						// passes.
						if (UnityEngine.Random.Range(0,100) <= game.playerAIAbilityCheck[i]){
							for (int j = 0; j < game.starCount; j++){
								foreach (int k in game.starPlayerUnits[j,i]){
									if (game.playerUnits[i,k].ability > 0 && game.playerUnits[i,k].targetType < 7){
										Unit u = game.playerUnits[i,k];
										if (u.abilityCooldownRemaining <= 0 && UnityEngine.Random.Range(0,100) <= game.playerAIAbilityChance[i]){
											if (u.ability == 1){
												// Ability 1 fires only at stars held by another
												// team, never at neutral (player 0) stars.
												if (game.playerTeam[game.stars[j].player] != game.playerTeam[i] &&
												    game.stars[j].player != 0){
													Vector2 d = UnityEngine.Random.insideUnitCircle*(game.stars[j].systemSize-20)+game.stars[j].centerPoint2;
													float farthest = 0;
													// Of 20 random points inside the system radius minus
													// 20, keeps the point whose nearest own unit is
													// farthest away, compared by squared distance.
													for (int l = 0; l < 20; l++){
														Vector2 t = UnityEngine.Random.insideUnitCircle*(game.stars[j].systemSize-20)+
															game.stars[j].centerPoint2;
														float nearest = 100000000;
														foreach (int m in game.starPlayerUnits[j,i]){
															float dist = Vector2.SqrMagnitude(t-game.playerUnits[i,m].centerPoint2);
															if (dist < nearest){
																nearest = dist;
															}
														}
														if (nearest > farthest){
															farthest = nearest;
															d = t;
														}
													}			
													game.TargetAbility1(i,k,new Vector3(d.x,d.y,0f),j);
												}
											}else if (u.ability == 2 && game.starPlayerTeamEnemies[j,i] == 0 &&
													  game.playerUnits[i,k].targetType != 9 && !game.playerUnits[i,k].inStarLane){
												// Tries up to 100 random lanes that touch a star
												// held by this player or its team. The loop does not
												// stop at a match, so every qualifying sample calls
												// TargetAbility2.
												for (int f = 0; f < 100; f++){
													int d = UnityEngine.Random.Range(0,game.starCount);
													int l = UnityEngine.Random.Range(0,10);
													int t = game.starLanePaths[d,l];
													if (t != -1){
														if (game.stars[d].player == i || game.stars[t].player == i ||
														    game.playerTeam[game.stars[d].player] == game.playerTeam[i] ||
													        game.playerTeam[game.stars[t].player] == game.playerTeam[i]){
															Vector4 pathInfo = game.GetStarPathInfo(i,d,t);
															if (pathInfo.x == 0 && pathInfo.w <= 5){
																game.TargetAbility2(i,k,game.starLaneStart[d,l],d);
															}
														}
													}
												}
											}else if (u.ability == 3){
												int bestP = -1;
												// Starting at 10 means a planet needs a module-level
												// sum above 10 to be chosen.
												int bestScore2 = 10;
												for (int f = 0; f < game.planetCount; f++){
													int s = game.planets[f].starNumber;
													if (game.playerTeam[game.stars[s].player] != game.playerTeam[i] &&
													    game.stars[s].player != 0){
														int d = 0;
														for (int m = game.planets[f].moduleIndexStart; m < game.planets[f].moduleIndexEnd; m++){
															if (game.moduleActive[m]){
																d += game.modules[m].moduleLevel;
															}
														}
														if (s == j){
															// Planets at the unit's current star count double.
															// For example, module levels 3 and 4 give 14.
															d *= 2;
														}
														if (d > bestScore2){
															// Only x, the first path component, is read here.
															Vector3 pathInfo = game.GetStarPathInfo(i,j,s);
															if (pathInfo.x <= 2){
																bestScore2 = d;
																bestP = f;
															}
														}
													}
												}
												if (bestP != -1){
													game.TargetAbility3(i,k,game.planets[bestP].transform.position,game.planets[bestP].starNumber,
													    bestP);
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
		}
		// Targeting runs only on frames where some player's timer expired.
		if (statsUpdated){
			UpdateTargeting();
		}
		for (int i = 1; i <= game.players; i++){
			if (game.playerAITime[i] <= 0f){
				if (i > 1 || game.autobuildActive){
					game.playerAITime[i]= game.playerAITimeMax[i];
				}
			}
		}
		if (game.debugMode == 1){
			CodeProfiler.End("AI");
		}
 	}

	/// <summary>
	/// Sums the unitSupply of active units into playerSupply for every player, including 0. It then
	/// counts active modules per owner by moduleType into 21 columns, with 16 to 20 being solar. It
	/// also counts modules under construction per owner, separately for solar modules.
	/// </summary>
	public void UpdateStats(){
		for (int i = 0; i <= game.players; i++){
			int j = 0;
			for (int k = 0; k < game.unitMax; k++){
				if (game.playerUnitActive[i,k]){
					j+=game.playerUnits[i,k].unitSupply;
				}
			}
			game.playerSupply[i] = j;
		}
		//Get module counts
		playerModules = new int[game.players + 1, 21];
		playerModulesBuilding = new int[game.players + 1];
		playerSolarModulesBuilding = new int[game.players + 1];
		for (int j = 0; j < game.players + 1; j++){
			playerModulesBuilding[j]=0;
			playerSolarModulesBuilding[j]=0;
			for (int i = 0; i <= 15; i++){
				playerModules[j,i] = 0;
			}
		}
		for (int i = 0; i < game.planetCount*game.moduleMax; i++){
			if (game.moduleActive[i]){
					if (game.modules[i].building){
						playerModulesBuilding[game.modules[i].player]++;
					}
					playerModules[game.modules[i].player,game.modules[i].moduleType]++;						   
			}
		}
		for (int i = 0; i < game.starCount; i++){
			// A star contributes its solar module only when its modules count is positive.
			if (game.stars[i].modules > 0){
				if (game.stars[i].solarModule.building){
					playerSolarModulesBuilding[game.stars[i].player]++;
				}
				playerModules[game.stars[i].player,game.stars[i].solarModule.moduleType]++;
			}
		}
		statsUpdated = true;
	}

	/// <summary>
	/// The first pass marks stars as fighting and sets csize to the owner's strength: its command
	/// plus inbound own units, minus inbound enemies and every other player's command. The second
	/// pass sends strong idle computer stars to attack. The third pass chains reinforcement targets
	/// toward fighting stars.
	/// </summary>
	private void UpdateTargeting(){
		bool[] fight = new bool[game.starCount];
		float[] ftime = new float[game.starCount];
		float[] csize = new float[game.starCount];
		for (int i = 0; i < game.starCount; i++){
			int np = game.stars[i].player;
			fight[i] = false;
			// Starting very low lets any reinforcement value beat it in the chaining loop.
			ftime[i] = -1000000;
			csize[i] = (float)game.starPlayerCommand[i,np] + (float)game.starPlayerUnitsInbound[i,np].Count - 
					   (float)game.starPlayerTeamEnemiesInbound[i,np];
			for (int j = 0; j <= game.players; j++){
				if (j != np){
					csize[i] -= (float)game.starPlayerCommand[i,j];
				}
			}
			if (game.playerAITime[np] <= 0 && game.starPlayerTeamEnemies[i,np]+
				game.starPlayerTeamEnemiesInbound[i,np] > 0){
				fight[i] = true;
			}
			// For acting owners above 1, the old target is cleared, and a neighbour held by
			// another team or facing enemies also marks this star as fighting.
			if (np > 1 && game.playerAITime[np] <= 0){
				game.starTarget[i] = -1;
				for (int j = 0; j < 10; j++){
					int k = game.starLanePaths[i,j];
					if (k > -1){
						if (game.playerTeam[game.stars[k].player] != game.playerTeam[np] || 
							game.starPlayerTeamEnemies[k,np] > 0 || game.starPlayerTeamEnemiesInbound[k,np] > 0){
							fight[i] = true;
						}
					}
				}
			}
		}
		for (int i = 0; i < game.starCount; i++){
			int np = game.stars[i].player;
			if (np > 1 && fight[i] && csize[i] > 0 && game.starPlayerTeamEnemies[i,np] + 
				game.starPlayerTeamEnemiesInbound[i,np] == 0 && game.starPlayerCommand[i,np] > 0 && 
				game.starTargetDelay[i] <= 0 && UnityEngine.Random.Range(0,100) < game.playerAIAggressiveness[np]){
				int bestS = -1;
				int bestScore = 99999999;
				HashSet<int> visited = new HashSet<int>();
				visited.Add(i);
				// Scores 20 random stars, skipping repeats, within playerAIMaxSystemDistance by
				// x+y+z. The score is w plus inbound enemies, and lower is better. Own-team stars
				// count only if fighting, and then only on a roll of 0 to 40 out of 100.
				for (int j = 0; j < 20; j++){
					int k = UnityEngine.Random.Range(0,game.starCount);
					if (!visited.Contains(k)){
						Vector4 pathInfo = game.GetStarPathInfo(np,i,k);
						if (pathInfo.x+pathInfo.y+pathInfo.z <= game.playerAIMaxSystemDistance[np]){
							int score1 = (int)pathInfo.w + game.starPlayerTeamEnemiesInbound[k,np];
							bool valid = true;
							if (game.playerTeam[game.stars[k].player] == game.playerTeam[np]){
								if (!fight[k]){
									valid = false;
								}
								if (UnityEngine.Random.Range(0,100) > 40){
									valid = false;
								}
							}
							if (score1 < bestScore && valid){
								bestS = k;
								bestScore = score1;
							}
						}
					}
					visited.Add(k);
				}
				if (bestS != -1){
					// Raises a score of 0 to 1 so the ratio below stays finite. For example, a
					// command of 12 against a score of 4 gives 3.
					if (bestScore == 0){
						bestScore++;
					}
					if ((float)game.starPlayerCommand[i,np]/(float)bestScore >= game.playerAIStrengthRatio[np]){
						// Picks one random formation, 0 to 3, for every unit at the star. The
						// delay of 10 stops this star from retargeting right away.
						int t = UnityEngine.Random.Range(0,4);
						foreach (int j in game.starPlayerUnits[i,np]){
							game.playerUnits[np,j].formation = t;
						}
						game.MoveUnitsInFormation(game.starPlayerUnits[i,np],np,(Vector2)game.GetValidUnitPlacement(game.starLaneStartB[bestS,game.GetStarPathPrevious(i,bestS)],25,bestS),bestS);
						game.starTargetDelay[i] = 10;
					}					
				}
			}
		}
		for (int i = 0; i < game.starCount; i++){
			// The large offset keeps every value positive, so halving along the chain stays above
			// the initial ftime.
			csize[i] += 100000;
		}
		bool run = true;
		// Each idle computer star next to a same-owner fighting star targets it if half that
		// star's csize beats its own ftime, then takes that half. The value decays per hop, for
		// example 100010, then 50005, then 25002.5. Newly targeted stars become fighting, which
		// extends the chain, and the loop repeats until a pass changes nothing.
		while (run){
			run = false;
			for (int i = 0; i < game.starCount; i++){
				if (UnityEngine.Random.Range(0,100) < game.playerAIAggressiveness[game.stars[i].player] && 
					game.stars[i].player > 1 && !fight[i]){
					for (int j = 0; j < 10; j++){
						int s = game.starLanePaths[i,j];
						if (s > -1 && game.stars[s].player == game.stars[i].player && fight[s] && 
							csize[s]/2 > ftime[i]){
							game.starTarget[i] = s;
							game.starTargetLane[i] = j;
							csize[i] = csize[s]/2;
							ftime[i] = csize[i];
							run = true;
						}
					}
				}
			}
			for (int i = 0; i < game.starCount; i++){
				if (!fight[i] && game.starTarget[i] > -1){
					fight[i] = true;
				}
			}
		}
	}
}
