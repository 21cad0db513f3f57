/*
 * Decides and starts one turn's action for a computer-controlled FieldUnit. A fighter with an
 * airplane scores each weapon part and each equipped pilot skill that has valid targets, then
 * draws one option by weighted random choice. It usually draws again among weapon targets whose
 * score is close to a reference score, then spends ammo and fuel; if nothing is drawn it reloads
 * and idles. A fighter without an airplane weighs its creature action table, drops actions with no
 * usable target, and draws an action and then a target the same way. The action info of the acting
 * fighter and of every front enemy is reset before scoring, rewritten for each target while
 * scoring, and cleared at the end, and a successful escape roll is queued after either branch.
 */
namespace form{

using main;
using data;
using game;
using kairo.unity;
using graph = kairo.unity.graph.Graph;
using java.lang;
using java.util;
using UnityEngine;

using game.field;

public partial class BattleForm : MyFormBase{

//ここから先が、AIを書かなくてはいけない領域（AIの操作）
//----------------------

//ついでにここに存在したのである　通常攻撃　等　全員が使える能力行使　の候補のリストアップの仕方とかも記述
public void ActionAi(FieldUnit unit){//これが本来の仕事
	Fighter fighter=unit.fighter_;
	
	// Collects the fighters of the opposing group's front units. Their action info is reset and
	// cleared around scoring, and the creature branch uses their count for its single-enemy check.
	Vector enemys=new Vector();
	for(int i=0;i<unit.group_.target_.units_.Length;i++){
		FieldUnit u=unit.group_.target_.units_[i];
		if(u==null) continue;
		if(!u.IsExistFront()) continue;
		if(u.fighter_==null) continue;
		enemys.AddElement(u.fighter_);
	}
	
	// Battle mode changes scoring in two ways: it skips the remaining-uses scaling on weapon
	// scores, and it passes 20 instead of 80 to the fuel Easing curve.
	bool isBattleModeAction=false;//バトルモードでスベキカドウカ
	if(unit.group_.type_==1) isBattleModeAction=true;//敵はイベント的なモノ以外はバトルモードを使う
	if(unit.group_.target_.IsBoss()) isBattleModeAction=true;//ボスはバトルモードを使うてきかん
	if(apdat_.battleArenaTeam_!=null) isBattleModeAction=true;//闘技場はバトルモード使う多分
	

	//以下、アクションの設定（これは全部未設定としてしまう）一日にして別の戦闘に参加するなどの可能性があるのでエラーも見る必要がある
	//多分だが自分以外の人はちゃんと戦闘し終わった時に未設定にした方がバグがおきづらいとおもう
	fighter.SetActionInfo(null,-1,null,null,-1,null,-1,1);
	// The reset is repeated for each enemy because scoring below writes a pairing into every
	// target fighter it examines.
	for(int i=0;i<enemys.Size();i++){
		Fighter fighter2=(Fighter)enemys.ElementAt(i);
		fighter2.SetActionInfo(null,-1,null,null,-1,null,-1,2);
	}
	
	
	
	//召喚兵逃げるか？こいつだけAI変則バージョン
	bool isEscape=false;
	if(fighter.airplane_!=null){
		Airplane airplane=fighter.airplane_;
		
		// Escape is rolled only for group type 1 outside the arena, and only while the unit status
		// is zero or less.
		if(unit.GetGroupType()==1 && apdat_.battleArenaTeam_==null){
			if(fighter.status_[(int)(CharacterConstant.status.unit)]<=0){
				// The below-50 check is not chained to the first two, so a plane under 30 percent
				// rolls twice. Example: at 25 percent, Random(6) is rolled and then Random(10),
				// and either roll returning 0 sets isEscape.
				int percent=airplane.durability_*100/airplane.GetDurabilityMax(true);
				if(percent<10){
					if(Util.Random(3)==0){
						isEscape=true;
					}
				}else if(percent<30){
					if(Util.Random(6)==0){
						isEscape=true;
					}
				}
				if(percent<50){
					if(Util.Random(10)==0){
						isEscape=true;
					}
				}
			}
		}
		
		if(!isEscape){//兵器を使う　AIで兵器を使う時　スクリプトモードになるようなスキルは考慮しない（魔力弾頭、その他）
			
			// bsVector gets one target array for each slot-1 part that has valid targets and uses
			// left. reloadNum counts parts that have targets and a positive use maximum even when
			// they are empty, and the reload option below depends on that count.
			Vector bsVector=new Vector();
			int reloadNum=0;
			for(int i=0;i<airplane.parts_[1].Length;i++){
				Parts parts=airplane.parts_[1][i];
				if(parts==null) continue;
				BattleTarget[] btsBasic=apdat_.GetValidTargets(apdat_.MakeTargetMap(unit,parts));//基本兵器部分をターゲット判定
				if(btsBasic.Length==0) continue;
				
				if(parts.useNum_>0){//使用可能なら候補に追加
					bsVector.AddElement(btsBasic);
				}
				if(parts.GetUseMax()>0){//リロード可能な数をカウント
					reloadNum++;
				}
			}
			
			// Each accepted skill adds a Vector of target arrays. Weapon-select skills add one
			// array per eligible part, other skills add one caster-based array, and a skill with
			// no valid target adds nothing.
			Vector bs2Vector=new Vector();//スキル使用も使えるなら、兵器とペアで使える特定のスキルのターゲット判定（スキルの発動兵器判定ルールのみ効力がある）
			Character pilot=fighter.pilot_;
			for(int i=0,m=pilot.GetEquipSkillMax();i<m;i++){
				if(pilot.equipSkill_[i]==-1) continue;//スキルを装備していないなら次のスキルに
				SkillData skill=apdat_.skillData_[(int)pilot.equipSkill_[i]];//スキルを取得
				int uFuel=fighter.GetFuelConsumeSkill(skill);//燃料消費量
				// Fuel is checked only for skills whose first fuel value is positive.
				if(skill.fuels_[0]>0 && fighter.status_[(int)CharacterConstant.status.skill]<uFuel) continue;//燃料不足の場合
				if(!skill.IsBattle()) continue;//戦闘中使えないなら使わない
				if(skill.Check(SkillData.s.TURNOUT)) continue;//戦場到着時にしか使えないなら使わない
				if(skill.Check(SkillData.s.HEROSTAR) && (pilot==null || pilot.auraLevel_==-1)) continue;//ヒロインオーラ持っていないのに使えないのはつかわない
					Vector skillArmsVector=new Vector();
					if(skill.armsSelect_){//スキルが指定兵器スキルの場合は全兵器について判定
						for(int j=0;j<airplane.parts_[1].Length;j++){
							Parts parts=airplane.parts_[1][j];
							if(parts==null) continue;
							// An empty category list accepts any part; otherwise the part's
							// category id must be in the list.
							if(skill.armsCategories_.Length>0 && Util.Search(skill.armsCategories_,parts.GetCategoryId(),0,-1)==-1) continue;
							if(parts.useNum_<=0) continue;
							BattleTarget[] bt=apdat_.GetValidTargets(apdat_.MakeTargetMap(unit,skill,parts));
							if(bt.Length>0){//効果有り
								skillArmsVector.AddElement(bt);
							}
						}
					}else{//術者を使用
						BattleTarget[] bt=apdat_.GetValidTargets(apdat_.MakeTargetMap(unit,skill,null,-1,null));
						if(bt.Length>0){//効果有り
							skillArmsVector.AddElement(bt);
						}
					}
				if(skillArmsVector.Size()>0){//効果が出る兵器があるならtargetVectorに追加する
					bs2Vector.AddElement(skillArmsVector);
				}
			}
			
			
			
			
			
			

			// Each option is object[]{type, skill, Vector of object[]{parts, targets}}. Weapons
			// and skills both use type 1 and the reload option uses type 2. An option's index in
			// actionVector is also its index in turtuiRatio.
			Vector actionVector=new Vector();//次に選択肢のベクトルリストを作る　兵器ベクトル
			for(int i=0;i<bsVector.Size();i++){
				BattleTarget[] bt=(BattleTarget[])bsVector.ElementAt(i);
				BattleTarget btFirst=bt[0];
				Vector hyoteiVector=new Vector();
				hyoteiVector.AddElement(new object[]{bt[0].parts_,bt});
				actionVector.AddElement(new object[]{new JInteger(1),btFirst.skill_,hyoteiVector});
			}
			for(int i=0;i<bs2Vector.Size();i++){//兵器を使わないスキル条件ベクトル
				Vector bs2Vecs=(Vector)bs2Vector.ElementAt(i);
				BattleTarget btFirst=((BattleTarget[])bs2Vecs.FirstElement())[0];
				Vector hyoteiVector=new Vector();
				for(int j=0;j<bs2Vecs.Size();j++){
					BattleTarget[] bt=(BattleTarget[])bs2Vecs.ElementAt(j);
					hyoteiVector.AddElement(new object[]{bt[0].parts_,bt});
				}
				actionVector.AddElement(new object[]{new JInteger(1),btFirst.skill_,hyoteiVector});
			}
			
			// The reload option is added only when some part with targets can hold ammo but no
			// part has uses left. Choosing it reaches the idle branch below, which does the
			// reloading.
			bool isHukidashi=(reloadNum>0) && (bsVector.Size()==0) ;
			if(isHukidashi){//補充したいがしようがない多彩だった
				actionVector.AddElement(new object[]{new JInteger(2),null,null});
			}
			
			
			//優先値リストアップ
			int defR=1000;
			// Each option's weight is the highest total among all of its BattleTargets.
			int[] turtuiRatio=new int[actionVector.Size()];
			for(int i=0;i<turtuiRatio.Length;i++){
				object[] o=(object[])actionVector.ElementAt(i);
				int type=((JInteger)o[0]).IntValue();
				SkillData skill=(SkillData)o[1];
				Vector bs=(Vector)o[2];
				if(type==0 || type==1){
					for(int j=0;j<bs.Size();j++){
						BattleTarget[] bt=(BattleTarget[])((object[])bs.ElementAt(j))[1];
						foreach(BattleTarget bt1 in bt){
							skill=bt1.skill_;
							// Holds one score per target unit; a unit skipped by continue keeps 0.
							int[] hyoteiRatio=new int[bt1.units_.Size()];
							for(int k=0;k<bt1.units_.Size();k++){//ターゲット選抜が出来いるだけの対象について
								Fighter enemyFighter=((FieldUnit)bt1.units_.ElementAt(k)).fighter_;
								
								
								
								//ここから攻撃判定！☆
								fighter.SetActionInfo(bt1.parts_,bt1.GetArmsCategory(),bt1.GetCAction(),bt1.skill_,fighter.GetUseAuraLevel(2),enemyFighter,-1,1);
								enemyFighter.SetActionInfo(null,-1,null,null,-1,fighter,bt1.GetArmsCategory(),2);
								
								// refR starts at defR, so an unhandled STATUS effect and the
								// lost-enchant scaling both work from 1000.
								int refR=defR;
								
								
								
								
								
								
								
								if(bt1.parts_!=null){//兵器を使う場合
									
									int attribute=bt1.parts_.GetAttribute();
									// A skill attribute other than -1 overrides the part's
									// attribute.
									if(skill!=null && skill.attribute_!=-1) attribute=skill.attribute_;
									
									
									//威力の高さ　１発あたりのダメージ具合を検討する
									int attack=fighter.GetAttackPower(enemyFighter,bt1.parts_,null,null);
									int damage=enemyFighter.GetAttackDamage(fighter,attack,attribute,fighter.GetStatus(9),fighter.airplane_.GetArmsBonus(bt1.parts_),false);
									int[] r=fighter.GetHitPower(enemyFighter,bt1.parts_,null,null);
									int hit=enemyFighter.GetHitRatio(fighter,r[0],r[1],attribute,bt1);
									
									
									// For shot-based skills, the bullet total is multiplied by the
									// shot number divided by 10. If that number exceeds the part's
									// remaining uses, the target is skipped and keeps score 0.
									float attackCount=bt1.parts_.GetData().GetBulletTotal();// 最大まで撃つ場合の発射数
									if(skill!=null && skill.GetShotNum(fighter)!=-1) {
										int t=skill.GetShotNum(fighter)/10;
										if(t>bt1.parts_.useNum_) continue;
										attackCount*=t;
									}
									
									
									//CFSカードの場合、範囲攻撃効果が無いので敵の数で割る
									if(bt1.GetScope()==4){
										attackCount/=bt1.units_.Size();
									}
									

									// Expected damage is shots times hit percent times damage.
									// Example: 4 bullets at 75 hit give 3 shots; with damage 120,
									// d is 360.
									attackCount=attackCount*hit/100;
									
									int d=(int)(attackCount*damage);
									
									// The target's remaining durability is its status 0 plus its
									// plane's durability when it has a plane.
									int estimateLast=enemyFighter.GetStatus(0);
									if(enemyFighter.airplane_!=null) estimateLast+=enemyFighter.airplane_.durability_;//兵器は1回変化するとそれで強制的に矯正されてしまう現象が起きそうだ（敵のあれで倒しうる値が変わってしまう点）
									
									// A predicted kill scores 3000. Otherwise, with d=360 against
									// 1200 and hit 75, the formula gives 120+30=150, times 80
									// percent is 120, compression makes it 110, and scaling by
									// defR gives 1100.
									if(d>=estimateLast){
										refR=300*defR/100;
									}else{
										refR=AppData.ClampMin((d*400/estimateLast +hit *40/100)*80/100,10);//敵を倒しうるのがポイントが高く
										
										//主砲、副砲（切り札じゃない場合、なのでの一斉射撃でひよかないつかうようです）
										//パルスシールドの場合AIはひよらないでつかう（非常にへぼいから）
										if(apdat_.battleArenaTeam_!=null && bt1.parts_.GetCategoryId()==20 && d*100/estimateLast<=5){
											refR=refR/2;
										}
										

										
										// Compression halves the excess over 100 and then halves
										// the excess over 150 again, so 300 becomes 200 and then
										// 175.
										if(refR>100) refR=100+(refR-100)/2;
										if(refR>150) refR=150+(refR-150)/2;
										
										//ここまで

										
										refR=refR*defR/100;
									}
									
									// Outside battle mode, the score is scaled by a graph.Easing
									// percentage of the part's remaining uses minus one.
									if(!isBattleModeAction){
										refR=refR*graph.Easing(30,100,3,bt1.parts_.useNum_-1,0)/100;
									}
									
									
								}else if(bt1.skill_!=null){//スキルの場合は四つの効果を調べて追加効果を求める（兵器使用時はしない　enemyCountでわるもねぇ）
									int[][][][] skillParam=enemyFighter.VerifySkill(unit,bt1.skill_,pilot.skillLevel_[bt1.skill_.id_],false,bt1.item_);
									if(skillParam==null || skillParam.Length==0){//装備できない条件によってつかえないらしい
										refR=0;
									}else{
										// vec gets one score per STATUS-type effect, except
										// effects skipped by continue.
										Vector vec=new Vector();
										for(int p=0;p<skillParam.Length;p++){
											int[][][] param=skillParam[p];
											// Only effects of the STATUS command kind are scored.
											// Effect 10 maps to unit status and 11 to skill
											// status.
											int effect=param[0][0][0];
											if(!SkillData.CheckCommand(effect,SkillData.e.STATUS)) continue;
											int refR2=refR;
											
											int statusId=-1;
											if(effect==10){ statusId=(int)CharacterConstant.status.unit; }
											if(effect==11){ statusId=(int)CharacterConstant.status.skill; }
											if(statusId!=-1){
												int status=enemyFighter.GetStatus(statusId);
												int[] statusLimit=enemyFighter.GetStatusLimit(statusId);
												
												int[] param1=SkillData.GetPotentValue(fighter,param,1,bt1.skill_,(int)pilot.skillLevel_[bt1.skill_.id_],fighter.GetUseAuraLevel(2),bt1.item_);
												// Recovery is a flat amount plus a percentage of the
												// limit; 50 and 10 against a limit of 800 give 130.
												int recovery=param1[0]+statusLimit[1]*param1[1]/100;
													
												int hoteiRenscore=recovery;
													// When a fighter restores its own skill status with
													// a fuel-using skill, the fuel it pays is subtracted
													// from the gain.
													if(statusId==(int)CharacterConstant.status.skill && (object)enemyFighter==(object)fighter && bt1.skill_.fuels_[0]>0){//スキル色々有るところだがとりあえず・・・
														hoteiRenscore-=enemyFighter.GetFuelConsumeSkill(bt1.skill_);
													}
													
												if(statusId==(int)CharacterConstant.status.unit){
													if(status>=statusLimit[1] || hoteiRenscore<=0){ 
														refR2=0; 
													}else{
														 
														// The score is net gain over the missing amount,
														// times defR. Example: limit 800, status 200, net
														// 130 gives 130*1000/600=216; 200 is under 30
														// percent (240) but not under 15 percent (120), so
														// the score becomes 1216.
														refR2=hoteiRenscore*defR/AppData.ClampMin(statusLimit[1]-status,1);
														 
														// Gains above defR fold back; for example, 1600
														// becomes 1000-200=800.
														if(refR2>defR){//地味に味方体力回復値が大きすぎる部分においていちいち小さくしている
															refR2=defR-(refR2-defR)/3;
														}
														
														// Lower current status earns a larger bonus: under
														// 15, 30 and 60 percent of the limit add 2x plus
														// defR, x plus defR, and x plus half defR. At 60
														// percent or more the score is halved.
														if(status<statusLimit[1]*15/100){
															refR2=defR+refR2*2;
														}else if(status<statusLimit[1]*30/100){
															refR2=defR+refR2;
														}else if(status<statusLimit[1]*60/100){
															refR2=defR/2+refR2;
														}else{
															refR2=refR2/2;
														}
													}
												}else if(statusId==(int)CharacterConstant.status.skill){
													if(status>=statusLimit[1] || hoteiRenscore<=0){//回復しない場合　上限値と回復後の値が同じ場合
														refR2=0;
													}else{
														
														refR2=hoteiRenscore*defR/AppData.ClampMin(statusLimit[1]-status,1);
														
														if(refR2>defR){//体力は大きすぎるのつつしむ（多分やりすぎだがまぁいい）
															refR2=defR-(refR2-defR)/3;
														}
														
														// reverseMax becomes the larger of turn fuel plus
														// one and the highest fuel cost among the target's
														// equipped skills. Status below that value is urgent
														// and scores defR plus double; otherwise
														// graph.Easing from defR toward 0 decides the score.
														int reverseMax=(int)(enemyFighter.GetFuelConsumeActionTurn()+1);//燃料消費のターン数だと上限まで回復で上限以下になってしまう可能性があるのでそれ以上回復させるため
														if(enemyFighter.pilot_!=null){
															for(int q=0,m=enemyFighter.pilot_.GetEquipSkillMax();q<m;q++){
																if(enemyFighter.pilot_.equipSkill_[q]==-1) continue;
																int uFuel=enemyFighter.GetFuelConsumeSkill(apdat_.skillData_[(int)enemyFighter.pilot_.equipSkill_[q]]);
																if(uFuel>reverseMax) reverseMax=uFuel;
															}
														}
														if(status<reverseMax){ 
															refR2=defR+refR2*2;
														}else{
															refR2=graph.Easing(defR,0,reverseMax/2,status-reverseMax,0);
														}
													}
												}
											}else if(effect==Fighter.EFFECT_ENCHANT){
												// GetEnchant returns the enchant id, turn count and
												// potency. A target that cannot take the enchant
												// adds no entry.
												int[] param1=bt1.skill_.GetEnchant(fighter,(int)pilot.skillLevel_[bt1.skill_.id_],pilot.auraLevel_,bt1.item_);
												int enchantId=param1[0];
												SkillData enchantSkill=apdat_.skillData_[enchantId];
												int enchantTurn=param1[1];																													
												int potent=param1[2];
												if(!enemyFighter.CheckEnchantPossible(enchantId,null)) continue;
													
												potent=enemyFighter.GetEnchantRatio(enchantId,enchantTurn,potent,unit.fighter_);
												refR2=potent*defR/100;
												
												// An ally that already carries the enchant adds no
												// entry. Against the other side, the score scales
												// with half the target's max unit status relative to
												// the caster's, clamped to 25..120 percent; for
												// example, 1000 against 800 gives 62 percent. An
												// existing enchant of the same group cuts the score
												// to a tenth.
												if(unit.group_==enemyFighter.unit_.group_){ 
													if(enemyFighter.CheckEnchant(enchantId)) continue;//再掛け禁止
													
												}else{
													
													int myHp=fighter.GetStatusLimit((int)CharacterConstant.status.unit)[1];
													int enemyHp=enemyFighter.GetStatusLimit((int)CharacterConstant.status.unit)[1];
													refR2=refR2*AppData.Clamp(enemyHp/2*100/myHp,25,120)/100;
													if(enchantSkill.groupId_!=-1 && enemyFighter.CheckEnchantGroup(enchantSkill.groupId_)){
														refR2/=10;
													}
													
												}
												
											}else if(effect==Fighter.EFFECT_LOST_ENCHANT){
												int[] param1=SkillData.GetPotentValue(fighter,param,1,bt1.skill_,(int)pilot.skillLevel_[bt1.skill_.id_],fighter.GetUseAuraLevel(2),bt1.item_);
												
												SkillData cardSkill=apdat_.skillData_[param1[0]];
													
												// Removal scores only if the target carries that
												// enchant. On the same group it scores 2*defR;
												// otherwise defR is scaled by the same max-status
												// ratio.
												if(!enemyFighter.CheckEnchant(cardSkill.id_)) continue;
												
												if(unit.group_==enemyFighter.unit_.group_){//自分にした場合はリーダーがいるので論外（リーダー狙いが合理的）
													refR2=2*defR;
												}else{
													int myHp=fighter.GetStatusLimit((int)CharacterConstant.status.unit)[1];
													int enemyHp=enemyFighter.GetStatusLimit((int)CharacterConstant.status.unit)[1];
													refR2=refR2*AppData.Clamp(enemyHp/2*100/myHp,25,120)/100;
												}
												
											}else if(effect==55 || effect==71){ //召喚状態で抵抗力が異常に高く、召喚兵抵抗がついた敵をバイバイは全然OKとなっていたが振る判定的には召喚兵抵抗で召喚できない場合もひふればONとしているので
												if(enemyFighter.airplane_==null){//召喚されていない場合は対象ではない
													refR2=0;
												}else{
													int[] param1=SkillData.GetPotentValue(fighter,param,1,bt1.skill_,(int)pilot.skillLevel_[bt1.skill_.id_],fighter.GetUseAuraLevel(2),bt1.item_);//召喚された兵器の残り耐久力
													// Each slot-1 part that fits the target group's area
													// (area 2 needs air attack, other areas need ground
													// attack) and has a use maximum is counted in
													// carusium. Full parts add nothing, other parts add
													// graph.Easing(300,0,max,uses,80), and the score is
													// the average over all counted parts.
													int summonDurability=0;
													int carusium=0;
													FieldGroup tg=enemyFighter.unit_.group_.target_;
													
													for(int q=0;q<enemyFighter.airplane_.parts_[1].Length;q++){
														Parts parts=enemyFighter.airplane_.parts_[1][q];
														if(parts==null) continue;
														PartsData data=parts.GetData();
														// Effect 71 only considers category 20 parts.
														if(effect==71){
															if(data.category_!=20){  continue;  }
														}
														
														
														if(tg.area_==2 && !data.IsAttackToAir()) continue;
														if(tg.area_!=2 && !data.IsAttackToGround()) continue;
														int useNum=parts.GetUseMax();
														if(useNum<=0) continue;
														carusium++;
														
														//残り弾数判定
														if(useNum<=parts.useNum_) continue;
														
														int dural=AppData.ClampMin( param1[0]+parts.GetSpeck((int)PartsData.speck.BULLET)*param1[1]/100,1);
														dural=AppData.ClampMax(dural,parts.GetUseMax()-parts.useNum_);
														
														
														summonDurability+=graph.Easing(300,0,useNum,parts.useNum_,80);//0になると0リフレッシュしてしまう
													}
													
													if(carusium<=0){
														refR2=0;
													}else{
														refR2=summonDurability/carusium;
													}
												}
											}
											// Each scored effect adds one entry to vec.
											vec.AddElement(new JInteger(refR2));
										}
										
										// Bubble sort into descending order.
										if(vec.Size()!=0){
											for(int p=0;p<vec.Size()-1;p++){
												for(int q=vec.Size()-1;q>p;q--){
													if(((JInteger)vec.ElementAt(q-1)).IntValue()<((JInteger)vec.ElementAt(q)).IntValue()){
														Util.ArrayChange(vec,q-1,q);
													}
												}
											}
										}
										// The best effect counts in full and each other effect
										// adds (value-500)/3, so weak extras lower the total.
										// Example: 1216, 800 and 300 give 1216+100-66=1250.
										refR=0;
										for(int p=0;p<vec.Size();p++){
											int vecTmp=((JInteger)vec.ElementAt(p)).IntValue();
											if(p==0){
												refR+=vecTmp;
											}else{
												refR+=(vecTmp-defR/2)/3;
											}
										}
									}
								}
								
								// Fuel-using skills without NOFUEL are scaled by an Easing
								// percentage of the fuel left after paying; battle mode passes 20
								// where other modes pass 80.
								if(skill!=null && skill.fuels_[0]>0 && !skill.Check(SkillData.t.NOFUEL)){
									int fuelNow=fighter.status_[(int)CharacterConstant.status.skill]-fighter.GetFuelConsumeSkill(skill);
									int fuelMax=fighter.GetStatusLimit((int)CharacterConstant.status.skill)[1];
									
									if(isBattleModeAction){
										refR=refR*graph.Easing(0,100,20,fuelNow*100/fuelMax,0)/100;
									}else{
										refR=refR*graph.Easing(0,100,80,fuelNow*100/fuelMax,0)/100;
									}
								}
								
								// Targets of another group type are weighted by their target ratio
								// against this fighter. A positive score stays at least 1.
								if(enemyFighter.unit_.GetGroupType()!=unit.GetGroupType() && refR>0){//敵ヘイト値があって、ある程度狙うっっと
									refR=AppData.ClampMin(refR*enemyFighter.GetTargetRatio(unit.fighter_),1);
								}
								
								// Negative scores are clamped to 0.
								hyoteiRatio[k]=AppData.ClampMin(refR,0);
							}
							
							// The same descending sort and combination runs over target units. The
							// total is stored in opt_[0], which both selection stages read.
							for(int k=0;k<hyoteiRatio.Length-1;k++){
								for(int m=hyoteiRatio.Length-1;m>k;m--){
									if(hyoteiRatio[m-1]<hyoteiRatio[m]) Util.ArrayChange(hyoteiRatio,m-1,m);
								}
							}
							int total=0;
							for(int k=0;k<hyoteiRatio.Length;k++){
								if(k==0){
									total+=hyoteiRatio[k];
								}else{
									total+=(hyoteiRatio[k]-defR/2)/3;
								}
							}
							
							bt1.opt_=new int[]{total};
							// The option keeps its best BattleTarget's total as its weight.
							if(turtuiRatio[i]<bt1.opt_[0]){
								turtuiRatio[i]=bt1.opt_[0];
							}
						}
					}
				}else if(type==2){
					// The reload option always weighs defR.
					turtuiRatio[i]=defR;
				}
			}
			
			
			BattleTarget btttt=null;
			bool isOk=true;
			// Weighted draw over the options. A result of -1 skips both stages and leaves btttt
			// null, so control reaches the idle branch.
			int choiced=Util.RandomChoice(turtuiRatio);
			if(choiced!=-1){
				object[] o=(object[])actionVector.ElementAt(choiced);
				int type=((JInteger)o[0]).IntValue();
				SkillData skill=(SkillData)o[1];
				Vector bs=(Vector)o[2];
				
				
				BattleTarget btEn=null;//比較用エンチャントBattleTarget
				if(type==0 || type==1){//ｙスキルか兵器使用では次のスキル、兵器判定を行うとへぼい比較になるのだが(兵器とスキルの判定で）
					// The chosen option's first target alone decides whether the weapon re-pick
					// runs.
					btEn=((BattleTarget[])((object[])bs.FirstElement())[1])[0];//はじめの一撃かスキルを見れば修正用は得られる筈
				}
				
				
				
				// When that target uses a part, every part-using BattleTarget from every type-1
				// option is pooled. The final weapon can therefore come from a different option
				// than the one drawn.
				if(btEn!=null && btEn.parts_!=null){
					
					Vector bts=new Vector();
					for(int i=0;i<turtuiRatio.Length;i++){
						o=(object[])actionVector.ElementAt(i);
						type=((JInteger)o[0]).IntValue();
						if(type!=0 && type!=1) continue;
						bs=(Vector)o[2];
						if(bs==null) continue;
						for(int j=0;j<bs.Size();j++){
							BattleTarget[] bt=(BattleTarget[])((object[])bs.ElementAt(j))[1];
							for(int k=0;k<bt.Length;k++){
								if(bt[k].parts_!=null){
									bts.AddElement(bt[k]);
								}
							}
						}
					}
					
					
					int[] turtuiRatio2=new int[bts.Size()];
					int turtuiRatio2Max=0;//一合当たりの火力
					for(int i=0;i<turtuiRatio2.Length;i++){
						btEn=(BattleTarget)bts.ElementAt(i);
						if(btEn.parts_==null) continue;
						turtuiRatio2[i]=AppData.ClampMin(btEn.opt_[0],0);
						if(turtuiRatio2Max<turtuiRatio2[i]) turtuiRatio2Max=turtuiRatio2[i];//1回あたりの火力最大
					}
					
					// If every pooled score is 0, no re-pick happens and btttt stays null.
					if(turtuiRatio2Max!=0){
						int turtuiRatio2MaxMin=turtuiRatio2Max;
						for(int i=0;i<turtuiRatio2.Length;i++){
							// Example with a maximum of 2000: 1400 is under 1500, so it drops to
							// 280.
							if(turtuiRatio2[i]<turtuiRatio2Max*75/100){turtuiRatio2[i]=turtuiRatio2[i]/5;}//火力が低い為の救済措置　40リアルのせいで兵器を使ってしまうのを防ぐ
							if(turtuiRatio2[i]!=0 && turtuiRatio2MaxMin>turtuiRatio2[i]) turtuiRatio2MaxMin=turtuiRatio2[i];//最大値範囲内の最小値
						}
						
						// The first draw fixes a reference score, and only targets within 75..125
						// percent of it survive (1500..2500 for 2000). Survivors are re-weighted
						// from 100 by Easing curves of remaining uses and bullet total, and for
						// fuel skills by fuel cost against the maximum.
						int choiced2=Util.RandomChoice(turtuiRatio2);//ダメージによる優先度
						int decision=turtuiRatio2[choiced2];
						for(int i=0;i<turtuiRatio2.Length;i++){
							if(turtuiRatio2[i]<decision*75/100 || decision*125/100<turtuiRatio2[i]){//25%以上ダメが高いやつ以外通さない様にすればかなり使い捨てを防げるとおもう10%　10%上下可
								turtuiRatio2[i]=0;
							}else{
								
								btEn=(BattleTarget)bts.ElementAt(i);//10席兵器は出にくくする
								int bestRate=100;
								
								bestRate=bestRate*graph.Easing(30,100,9,btEn.parts_.useNum_,0)/100;
								bestRate=bestRate*graph.Easing(30,100,8,btEn.parts_.GetBulletTotal(),0)/100;
								
								
								if(btEn.skill_!=null && btEn.skill_.fuels_[0]>0){
									int fuelMax=fighter.GetStatusLimit((int)CharacterConstant.status.skill)[1];
									bestRate=bestRate*graph.Easing(100,30,fuelMax,fighter.GetFuelConsumeSkill(btEn.skill_),80)/100;
								}
								
								
								
								
								
								
								
								
								turtuiRatio2[i]=AppData.ClampMin(bestRate,0);
							}
						}
						
						// A second draw among the survivors gives the action.
						choiced2=Util.RandomChoice(turtuiRatio2);
						btttt=(BattleTarget)bts.ElementAt(choiced2);
						
					}
				}
				
			}
			
			
			
			
			
			
			
		

			if(choiced!=-1){
				object[] ooo=(object[])actionVector.ElementAt(choiced);
				int type=((JInteger)ooo[0]).IntValue();
				SkillData skill=(SkillData)ooo[1];
				Vector bs=(Vector)ooo[2];
				
				if(type==0 || type==1){
					// This fallback runs when the re-pick did not. It draws among the chosen
					// option's targets with positive opt_, in proportion to opt_. Example: 300 and
					// 700 make ms 1000, and a search below 300 picks the first.
					if(btttt==null){//火力が足りない場合は買い戻しを定める
						Vector kaimodoshi=new Vector();//払っさげるベクトル
						int ms=0;
						for(int i=0;i<bs.Size();i++){
							BattleTarget[] bt=(BattleTarget[])((object[])bs.ElementAt(i))[1];
								foreach(BattleTarget bt1 in bt){
									if(bt1.opt_!=null && bt1.opt_[0]>0){
										ms+=bt1.opt_[0];
										kaimodoshi.AddElement(bt1);
									}
								}
						}
						if(ms>0){
							int search=Util.Random(ms);
							ms=0;
							for(int i=0;i<kaimodoshi.Size();i++){
								BattleTarget bt=(BattleTarget)kaimodoshi.ElementAt(i);
								if(bt.opt_!=null) ms+=bt.opt_[0];
								if(search<ms){
									btttt=bt;
									break;
								}
							}
						}
					}
					
					
					
					
					
					if(btttt!=null){
						// Paralysis replaces the action and spends no uses, fuel or skill count.
						if(unit.fighter_.ExecuteCheckParalysis()){
							UnitActionParalysis();
						}else{
							// Uses, fuel and the unit's per-skill count are spent before the
							// action starts.
							if(btttt.parts_!=null)btttt.parts_.useNum_--;
							skill=btttt.skill_;
							if(skill!=null){
								if(skill.fuels_[0]>0){
									unit.fighter_.SubStatus((int)CharacterConstant.status.skill,unit.fighter_.GetFuelConsumeSkill(skill));
								}
								if(skill!=null && unit.skillUseNum_[(int)skill.id_]>0){//他のスキルでないのでうまく使われない？多分主兵装と連動しているだけの模様 スキルと兵装では違う描かれ方をするらしい
									unit.skillUseNum_[(int)skill.id_]--;
								}
								
								// Skills without a battle transition resolve at once and then move
								// to state 4. Transition skills and plain weapon fire go through
								// scripted battle mode.
								if(!skill.CheckTransitionBattle()){
									ExecuteSkill(unit,skill,(Parts)null,btttt,pilot.skillLevel_[(int)skill.id_],btttt.item_);
									ChangeState(4);
								}else{
									AddScriptBattleMode(unit,btttt,null);//スキルと兵装で条件が変わっている可能性があるのにitemをここで使って大丈夫なのだろうか
								}
								
								
							}else{
								AddScriptBattleMode(unit,btttt,null);
							}
						}
						
						// Any chosen target, whether paralysed or not, skips the idle branch.
						isOk=false;
					}
				}
			}
		
			
			
			// Reached when nothing was chosen, which includes the reload option. zankai is
			// computed before reloading, so the message reflects the uses left before this turn's
			// reload.
			if(isOk){//キャンセル処理
				bool zankai=true;
				
				
				// zankai stays true only if no part usable in this area has uses left.
				for(int i=0;i<airplane.parts_[1].Length;i++){
					Parts parts=airplane.parts_[1][i];
					if(parts==null) continue;
					if(parts.GetUseMax()<=0)continue;
					
					FieldGroup targetMap=unit.group_.target_;
					PartsData data=parts.GetData();
					if(targetMap.area_==2 && !data.IsAttackToAir()) continue;
					if(targetMap.area_!=2 && !data.IsAttackToGround()) continue;
					if(parts.useNum_>0){
						zankai=false;
					}
				}
				
				
				for(int i=0;i<airplane.parts_[1].Length;i++){//撃つ手を補充してから行動開始
					Parts parts=airplane.parts_[1][i];
					if(parts==null) continue;
					if(parts.GetUseMax()<=0)continue;
					// Each idle turn raises autoReload_. Once it exceeds 5 divided by the use
					// maximum (integer division), one use comes back, capped at the maximum. With
					// maximum 2 the threshold is 2, so a use returns every third idle turn; with
					// maximum 6 the threshold is 0, so a use returns every turn.
					parts.autoReload_++;
					if(parts.autoReload_>5/parts.GetUseMax()){
						parts.autoReload_=0;
						parts.useNum_=AppData.ClampMax(parts.useNum_+1,parts.GetUseMax());
					}
				}
				
				if(zankai){
					UnitActionIdle(LT("<0>は兵器を準備中"));
				}else{
					UnitActionIdle();
				}
			}	
		
		}
	}else{//召喚されていない生物召喚されてるのに↑は中身空っぽだったら生物達を使わせないんかい！
		CreatureData creature=fighter.creature_;
		
		
		// Holds one weight per creature action; actions left at 0 cannot be drawn.
		int[] actionRatio=new int[creature.actionData_.Length];
		int actionRatioMax=0;
		int actionRatioMaxId=-1;
		
		
		if(creature.actionPattern_==CreatureData.actionPattern.SLOT){//逃げるのは生物使うのと同時に判定するのはやめる　確率悪くして二度判定になるんだよね・・
			// SLOT creatures roll escape here with an Easing probability based on the turn count.
			// FUMIDASHI creatures roll their own separate chance below instead.
			int prob=graph.Easing(0,100,4,unit.turnCount_-1,-50);
			if(Util.Random(100)<prob) isEscape=true;
		}
		
		bool fumidashi=false;
		if(creature.actionPattern_==CreatureData.actionPattern.FUMIDASHI){
			int prob=graph.Easing(0,100,3,unit.turnCount_,-40);
			if(Util.Random(100)<prob) fumidashi=true;
		}
		
		
		// fumidashi replaces the whole action with an open-seed script, a wait of 20, and state 2.
		if(fumidashi){
			cmdBox_.SetMode(SkillData.target.INVALID);
			AddScriptOpenSeed(activeUnit_);
			AddScriptMessageWait(20);
			AddScriptState(2);
		}else if(!isEscape){
			for(int i=0;i<creature.actionData_.Length;i++){
				
				int[] actionData=creature.actionData_[i];
				int fighterActionRatio=fighter.GetCreatureActionRatio(i);
				if(fighterActionRatio<=0) continue;//使わない
				
				
				
				// The strongest ratio is tracked before target filtering.
				if(actionRatioMax<fighterActionRatio){
					actionRatioMax=fighterActionRatio;
					actionRatioMaxId=i;
				}
				
				
				
				
				
				
				
				
				
				SkillData skill=null;
				if(actionData[1]!=-1) skill=apdat_.skillData_[actionData[1]];
				
				
				BattleTarget[] bts=null;
				if(skill!=null){
					bts=apdat_.GetValidTargets(apdat_.MakeTargetMap(unit,skill,null,-1,null));
				}else{
					bts=apdat_.GetValidTargets(apdat_.MakeTargetMap(unit,null,null,i,null));
				}
				
				// hyoteiRatio1 ends at 100 if any target exists (and, for skills, verifies), and
				// at 0 otherwise. The multiply below therefore either keeps or zeroes the ratio.
				int hyoteiRatio1=0;
				for(int j=0;j<bts.Length;j++){
					for(int k=0;k<bts[j].units_.Size();k++){
						Fighter enemyFighter=((FieldUnit)bts[j].units_.ElementAt(k)).fighter_;
						int hoteiRatio=100;
						
						
						if(skill!=null){//スキルの場合　価値が０であり、表にカーソルを当ててなかったりすると使わないようにする
							int[][][][] skillParam=enemyFighter.VerifySkill(unit,skill,1,false,null);
							if(skillParam==null){//装備していないと表記できない
								hoteiRatio=0;
							}
						}
						
						if(hyoteiRatio1<hoteiRatio) hyoteiRatio1=hoteiRatio;
					}
				}
				int min=0;
				if(hyoteiRatio1>0 && fighterActionRatio>0) min=1;
				fighterActionRatio=AppData.ClampMin(fighterActionRatio*hyoteiRatio1/100,min);
				actionRatio[i]=fighterActionRatio;
			}
			
			
			// A ratio of 1000 or more makes that action the only candidate. If that action had no
			// target, its weight is 0 and the turn idles.
			if(actionRatioMax>=1000){
				for(int i=0;i<actionRatio.Length;i++){
					if(i!=actionRatioMaxId){
						actionRatio[i]=0;
					}
				}
			}
			
			
			
			// Non-skill HEALRESIST actions are compared by their entries 0, 6 and 7. If one with
			// entry 7 equal to 0 is available, those with nonzero entry 7 drop to a fifth of their
			// weight when at most one front enemy remains.
			bool useondo=false;
			for(int lId=0;lId<creature.actionData_.Length;lId++){
				int[] actionData=creature.actionData_[lId];
				if(actionRatio[lId]<=0) continue;
				if(actionData[1]!=-1) continue;
				if(actionData[0]!=-1 && actionData[6]==(int)SkillCommand.act.HEALRESIST && actionData[7]==0){
					
					useondo=true;
					break;
				}
			}
			if(useondo){
				for(int lId=0;lId<creature.actionData_.Length;lId++){
					int[] actionData=creature.actionData_[lId];
					if(actionRatio[lId]<=0) continue;
					if(actionData[1]!=-1) continue;//召喚兵
					if(actionData[0]!=-1 && actionData[6]==(int)SkillCommand.act.HEALRESIST && actionData[7]!=0 && enemys.Size()<=1){
						actionRatio[lId]=actionRatio[lId]/5;
					}
				}
			}
			
			
			
			int choiced=Util.RandomChoice(actionRatio);
			if(choiced==-1){
				UnitActionIdle();
			}else{
				int[] actionData=creature.actionData_[choiced];
				SkillData skill=null;
				if(actionData[1]!=-1) skill=apdat_.skillData_[actionData[1]];
				
				BattleTarget[] bts=null;
				if(skill!=null){
					bts=apdat_.GetValidTargets(apdat_.MakeTargetMap(unit,skill,null,-1,null));
				}else{
					bts=apdat_.GetValidTargets(apdat_.MakeTargetMap(unit,null,null,choiced,null));
				}
				
				
				// Each BattleTarget scores its best unit.
				int[] hyoteiRatio=new int[bts.Length];
				for(int j=0;j<bts.Length;j++){
					int max=0;
					for(int k=0;k<bts[j].units_.Size();k++){
						Fighter enemyFighter=((FieldUnit)bts[j].units_.ElementAt(k)).fighter_;
						// int.MinValue marks an unset score; it becomes 100 at the end.
						int kount=int.MinValue;
						
						
						if(skill!=null){
							// Skills verify with the creature action power as their level. Effects
							// 10 and 11 score from graph.Easing of the target's limit and current
							// status, and the larger value wins.
							int[][][][] skillParam=enemyFighter.VerifySkill(unit,skill,fighter.GetCreatureActionPower(choiced),false,bts[j].item_);
							if(skillParam==null){//装備していないと表記できない
								kount=0;
							}else{
								if(data.SkillData.GetPotentParam(skillParam,10)!=null){//回復する相手の次点が上限に達する(上限が100以下）場合は蘇生じゃない限り選ばれない
									int v=graph.Easing(500,0,enemyFighter.GetStatusLimit((int)CharacterConstant.status.unit)[1],enemyFighter.GetStatus((int)CharacterConstant.status.unit),80);
									if(kount<v) kount=v;
								}
								if(data.SkillData.GetPotentParam(skillParam,11)!=null){
									int v=graph.Easing(500,0,enemyFighter.GetStatusLimit((int)CharacterConstant.status.skill)[1],enemyFighter.GetStatus((int)CharacterConstant.status.skill),80);
									if(kount<v) kount=v;
								}
							}
						}else{
							// Plain actions favour weak targets: under 30 percent scores 200,
							// under 10 percent scores 300, and otherwise the score is 100.
							int hp=enemyFighter.GetStatus((int)CharacterConstant.status.unit);
							int hpLimit=enemyFighter.GetStatusLimit((int)CharacterConstant.status.unit)[1];
							if(hp<hpLimit*30/100){ 
								kount=200;
							}
							if(hp<hpLimit*10/100){ 
								kount=300;
							}
						}
						if(kount==int.MinValue) kount=100;
						
						
						if(enemyFighter.unit_.GetGroupType()!=unit.GetGroupType() && kount>0){
							kount=AppData.ClampMin(kount*enemyFighter.GetTargetRatio(unit.fighter_),1);
						}
						
						
						if(max<kount) max=kount;
					}
					hyoteiRatio[j]=max;
				}
				int choiced2=Util.RandomChoice(hyoteiRatio);
				
				
				if(choiced2==-1){
					UnitActionIdle();
				}else{
					BattleTarget bt=bts[choiced2];
					// Skill actions spend fuel and use count, then resolve at once when they have
					// no battle transition or entry 0 is -1. This path has no paralysis check.
					if(bt.skill_!=null){
						skill=bt.skill_;
						if(skill.fuels_[0]>0){
							unit.fighter_.SubStatus((int)CharacterConstant.status.skill,unit.fighter_.GetFuelConsumeSkill(skill));
						}
						if(skill!=null && unit.skillUseNum_[(int)skill.id_]>0){//他のスキルでないのでうまく使われない？多分主兵装と連動しているだけの模様 スキルと兵装では違う描かれ方をするらしい
							unit.skillUseNum_[(int)skill.id_]--;
						}
						if(!skill.CheckTransitionBattle() || actionData[0]==-1){
							ExecuteSkill(unit,skill,(Parts)null,bt,fighter.GetCreatureActionPower(choiced),bt.item_);
							ChangeState(4);
						}else{
							AddScriptBattleMode(unit,bt,null);//スキルと兵装で条件が変わっている可能性があるのにitemをここで使って大丈夫なのだろうか
						}
					}else if(actionData[0]==-1){
						UnitActionIdle(creature.GetActionText(choiced));
					}else{
						if(unit.fighter_.ExecuteCheckParalysis()){
							UnitActionParalysis();
						}else{
							AddScriptBattleMode(unit,bt,null);
						}
					}
					
				}
				
			}
		}
	}
	
	
	//毎回リセットされるターンは種族的逃げ
	
	
	if(isEscape){
		// Escape is queued after whatever the branch did. In the plane branch, a successful roll
		// has already skipped all weapon logic.
		UnitActionEscape();//このまま終了してしまう
		AddScriptState(2);
	}
	
	//アクション解除
	fighter.SetActionInfo();
	// Clearing mirrors the reset at the start, so no scoring pairing outlives the turn.
	for(int i=0;i<enemys.Size();i++){
		Fighter fighter2=(Fighter)enemys.ElementAt(i);
		fighter2.SetActionInfo();
	}
	
}


// ActionAi終了

}

}
