using System;
namespace main
{
	//! アプリケーションデータ
	public partial class AppData : kairo.unity.ui.SaveRecorder
	{
		//! アイコンを表示する
		//! @param	g	Graphics
		//! @param	x	表示中央X座標
		//! @param	y	表示中央Y座標
		//! @param	plane	機体(nullですべて非選択)
		//! @param	flight	飛行状態
		//! @param	level	レベル表示可能フラグ
		//! @param	quality	品質表示可能フラグ
		//! @param	width	ドローする範囲の幅
		//! @param	height	ドローする範囲の高さ
		public void DrawIcon(kairo.unity.ui.Graphics g, int x, int y, game.Airplane plane, bool flight = true, bool level = true, bool quality = true, int width = 16, int height = 16)
		{
			int scale = 100;
			int[] rect = null;
			int shapePattern = flight ? 1 : 0;
			
			if (plane == null)
			{
				return;
			}
			rect = game.Fighter.GetRenderRect(plane.GetShapePattern(shapePattern), 2, 1.0f, 0.0f, false);
		
			//拡張座標で使用する行列情報の退避用
			System.Collections.Generic.List<kairo.unity.ui.Matrix> buffMatList = null;
		
			if (g.CheckLocalMatrix())
			{
				//一旦内部の情報を取得
				kairo.unity.ui.Matrix mat = g.GetLocalMatrix(null);
				float[] pf = {0.0f, 0.0f, width, height};
				
				//同じにならなければ拡張座標になっているので
				//拡張座標を通常座標に変換する
				mat.MapPoints(pf);
				
				// Scale is a percentage taken from the mapped width. For example, a 16-wide box
				// that maps to 32 gives scale 200, and width becomes 32.
				scale = (int)(pf[2] - pf[0]) * 100 / width;
				width = (int)(pf[2] - pf[0]);
				height = (int)(pf[3] - pf[1]);
				x += (int)pf[0];
				y += (int)pf[1];
				
				//ローカルの情報を削除してしまわないように
				//元の行列情報を記録しておく
				buffMatList = new System.Collections.Generic.List<kairo.unity.ui.Matrix>();
				
				while (g.CheckLocalMatrix())
				{
					// Unwinds every local matrix so the aircraft is drawn in plain screen
					// coordinates. Insert(0) keeps the list outermost first, so the replay at the
					// end pushes them back in their original order.
					buffMatList.Insert(0, g.GetMatrix(null));
					
					g.PopMatrix();
				}
			}
			
			// Shrinks the scale so the sprite fits the box, width first and then height. For
			// example, a rect width of 40 in a 16 box gives 16*100/40 = 40. The height check uses
			// the already reduced scale.
			if (rect[2] * scale/100 > width)
			{
				scale = java.lang.JMath.Abs(width * 100 / rect[2]);
			}
			
			if (rect[3] * scale/100 > height)
			{
				scale = java.lang.JMath.Abs(height * 100 / rect[3]);
			}
			
			// Centres the sprite horizontally. rect[0] is the left offset of the sprite from its
			// origin and rect[2] its width, both scaled.
			int dw = width/2 - ((rect[0] + rect[2]/2) * scale)/100;
			
			//プロペラ機か?
			if (plane.GetData().isPropeller_)
			{
				dw -= 1;
			}
			
			//画像は上に収めることを優先するので
			//画像がはみ出している場合だけ下にずらす
			int dh = height/2;

			// If the sprite pokes out above the box, it is pushed down. The next check pulls it
			// back up if the bottom pokes out, so when both overflow, both shifts apply.
			if (rect[1] * scale/100 < -height/2)
			{
				dh += -height/2 - (rect[1] * scale)/100;
			}

			if (((rect[1] + rect[3]) * scale)/100 > height/2)
			{
				dh += height/2 - ((rect[1] + rect[3]) * scale)/100;
			}
			
			g.PushClip(x, y, width, height);
			
			DrawAirplane(g, x+dw, y+dh, 0, 2, plane, shapePattern, null, 3, scale, false);
			
			g.PopClip();
			
			if (plane != null && level)
			{
				//レベル画像を描画
				g.PushMatrix(kairo.unity.ui.Matrix.Scale(0.67f, 0.67f, 0.0f, 0.0f));
				resCom_.DrawSebAnchor(g, x-1, y+height, RESCOM_ICON_LEVEL,
						0, 64);
				
				DrawNumImage(g, RESCOM_NUM_ICON_LEVEL, plane.level_, x-1+7, y+height-6,
						0, 0);
				g.PopMatrix();
			}
			
			if (plane != null && plane.quality_ > 0 && quality)
			{
				//品質画像を描画
				kairo.unity.ui.Matrix mat = kairo.unity.ui.Matrix.Scale(0.5f, 0.5f, 0.0f, 0.0f);
				g.PushMatrix(mat);
				
				for(int i = 0; i < plane.quality_; ++i)
				{
					resCom_.DrawSeb(g, x-2+(i)*3.5f, y+16-10, 73, 0);
				}
				
				g.PopMatrix();
			}
			
			// Restores the matrix stack unwound above. Every return path must pass here while
			// buffMatList is non-null, or the caller's transforms are lost.
			if (buffMatList != null)
			{
				int len=buffMatList.Count;
				for(int j = 0; j < len; ++j)
				{
					g.PushMatrix(buffMatList[j]);
				}
			}
		}

		//! アイコンを表示する
		//! @param	g	Graphics
		//! @param	x	表示中央X座標
		//! @param	y	表示中央Y座標
		//! @param	category	カテゴリ
		//! @param	airplane	機体
		public void DrawIcon(kairo.unity.ui.Graphics g, int x, int y, data.PartsCategoryData category,
				game.Airplane airplane = null)
		{
			resCom_.DrawSeb(g, x, y , 72, category == null ? 0 : category.GetIconBg());
			
			if (category == null || category.icon_ == -1)
			{
				return;
			}
			
			int pattern = category.icon_;
			resCom_.DrawSeb(g, x, y , 71, pattern);
		}
		
		//! スキルアイコンを表示する
		//! @param	g	Graphics
		//! @param	x	表示中央X座標
		//! @param	y	表示中央Y座標
		//! @param	skill	スキルでnullは空欄
		//! @param	level	表示レベル
		//! @param	usable	利用可能か
		public void DrawIcon(kairo.unity.ui.Graphics g, int x, int y, data.SkillData skill, int level = 0, bool usable = true)
		{
			// This condition must stay identical to the one at the pop below, or the render-mode
			// stack goes out of balance.
			if (!usable && skill != null && skill.IsSing())
			{
				g.PushRenderMode(0, 128, 0);
			}
			
			if (skill == null)
			{
				resCom_.DrawSeb(g, x, y, 104, 0);
			}
			else
			{
				resCom_.DrawSeb(g, x, y, 70, skill.icon_);
			}

			if (!usable && skill != null && skill.IsSing())
			{
				g.PopRenderMode();
			}

			if (level > 0)
			{
				g.PushMatrix(kairo.unity.ui.Matrix.Scale(0.67f, 0.67f, 0.0f, 0.0f));
				resCom_.DrawSeb(g, x-1, y+14-6, RESCOM_ICON_LEVEL, 0);
				
				DrawNumImage(g, RESCOM_NUM_ICON_LEVEL, level,
						x-1+7, y+14-6, 0, 0);
						
				g.PopMatrix();
			}

			if (!usable && skill != null)
			{
				if (skill.IsSing())
				{
					resCom_.DrawSeb(g, x+2, y+2, 123, 0);
				}
				else
				{
					//エフェクト的に若干光らせる
					int loop = form.FormManager.GetInstance().loopCounter_;
					// Eases over an 18-step cycle of the frame counter. Each inner rectangle uses
					// 75% of the outer ratio, e.g. 200, 150, 112.
					int ratio = Util.Easing2(0, 200, 15, loop % 18, 0);
					
					g.SetColor(128, 240, 255);
					g.PushRenderMode(1, ratio, 255 - ratio);
					g.DrawRect2(x, y, 14, 14);
					g.PopRenderMode();
					
					ratio = ratio * 75 / 100;
					
					g.PushRenderMode(1, ratio, 255 - ratio);
					g.DrawRect2(x+1, y+1, 12, 12);
					g.PopRenderMode();
					
					ratio = ratio * 75 / 100;
					
					g.PushRenderMode(1, ratio, 255 - ratio);
					g.DrawRect2(x+2, y+2, 10, 10);
					g.PopRenderMode();
				}
			}
		}

		//! キャラクターのシルエットを描画する
		//! @param	g	Graphics
		//! @param	fighter	戦闘機
		//! @param	color	カラー
		//! @param	dx	矩形表示ずらしレベル(具体的な数値はsebData.dx_の値+dx)
		//! @param	dy	同上
		public void DrawSilhouette(kairo.unity.ui.Graphics g, game.Fighter fighter,
				int color, int dx, int dy)
		{
		}
		
		//! キャラクターのシルエットを描画する
		//! @param	g	Graphics
		//! @param	chara	キャラクター
		//! @param	sebId	SEB番号
		//! @param	frame	フレーム
		//! @param	color	カラー
		//! @param	dx	矩形表示ずらしレベル(具体的な数値はsebData.dx_の値+dx)
		//! @param	dy	同上
		public void DrawSilhouette(kairo.unity.ui.Graphics g, data.Character chara,
				int sebId, int frame, int color, int dx, int dy)
		{
			int blendColor = kairo.unity.ui.Graphics.GetColorOfRGB(255, 0, 255);
			
			kairo.unity.ui.Seb seb = resBody_.seb[sebId];
			
			//一旦ブレンディングを弾に切り替え
			g.PushBlendMode(1, color);

			// The finally keeps the blend-mode stack balanced even if DrawHuman throws.
			try
			{
				DrawHuman(g, dx, dy, sebId, frame, chara.id_, 0, 0,
						-1);
			}
			finally
			{
				g.PopBlendMode();
			}
		}
		
		//! カートを描画する
		//! @param g
		//! @param x
		//! @param y
		//! @param parts パーツ
		//! @param shadow 影
		public void DrawCart(kairo.unity.ui.Graphics g, int x, int y, game.Parts parts, bool shadow)
		{
			// Layer order is shadow (frame 1), base (frame 0), parts, then front (frame 2), so the
			// cart's front covers the parts.
			if (shadow)
			{
				resGame_.DrawSeb(g, x, y, 17, 1);
			}
			
			resGame_.DrawSeb(g, x, y, 17, 0);
			
			if (parts == null)
			{
				return;
			}
			
			data.PartsData partsData = parts.GetData();

			int[][] rect = resGame_.seb[17].GetSprites(0);
			
			// Parts with flag 4 are drawn twice, once at each of the first two sprite attach
			// points (columns 6 and 7). Other parts are drawn once, midway between those points.
			for(int i = 0, n = (parts.Check(4) ? 2 : 1);i < n;i++) {
				int ofsX=0;
				int ofsY=0;
				if (parts.Check(4)) {
					ofsX = rect[i][6] + 2;
					ofsY = rect[i][7];
				} else {
					// Midpoint between the two attach points, nudged 2 left. For example, x values
					// of 10 and 20 give 10+5-2 = 13.
					ofsX = rect[0][6] + (rect[1][6]-rect[0][6])/2 - 2;
					ofsY = rect[0][7] + (rect[1][7]-rect[0][7])/2;
				}

				ofsX += x;
				ofsY += y;
				
				DrawParts(g, ofsX + partsData.cartOffset_[0], ofsY + 3 + 1 + partsData.cartOffset_[1], parts, 66);
			}
			
			resGame_.DrawSeb(g, x, y, 17, 2);
		}
		
		//! パーツを描画する
		//! @param	g
		//! @param	x
		//! @param	y
		//! @param	parts
		//! @param	anchor
		public void DrawParts(kairo.unity.ui.Graphics g, int x, int y, game.Parts parts, int anchor)
		{
			if (parts == null) {
				return;
			}

			data.PartsData data_ = parts.GetData();
			DrawParts(g, x, y, data_, anchor);
		}

		//! パーツを描画する
		//! @param	g
		//! @param	x
		//! @param	y
		//! @param	parts
		//! @param	anchor
		public void DrawParts(kairo.unity.ui.Graphics g, int x, int y, data.PartsData parts, int anchor)
		{
			if (parts == null) {
				return;
			}
			
			data.BulletData bullet = parts.GetBullet();
			
			int[] P = kairo.unity.ui.Graphics.GetAnchorPosition(x, y, parts.rect_[2], parts.rect_[3], anchor);
			// Converts the anchored box corner to the sprite origin by removing the rect's own
			// offset.
			x = P[0] - parts.rect_[0];
			y = P[1] - parts.rect_[1];
			
			if (bullet != null && parts.showBulletAlways_) {
				for(int i = 0;i < parts.bulletPoints_.Length;i++) {
					int dx = x;
					int dy = y;
					
					// Inside this branch showBulletAlways_ is true, so the bullet points are added
					// only when the part has its own image.
					if (!parts.showBulletAlways_ || parts.image_ != -1)
					{
						dx += parts.bulletPoints_[i][0];
						dy += parts.bulletPoints_[i][1];
					}
					
					int frame = 0;
					// A frame of -1 means no specific frame, so frame 0 is drawn.
					if (bullet.frame_ != -1) {
						frame = bullet.frame_;
					}

					resBullet_.DrawSeb(g, dx, dy , bullet.sebNo_, frame);
				}
			}
			
			if (parts.image_ != -1) {
				resParts_.DrawSeb(g, x, y , parts.image_);
			}
		}

		//! 弾倉ゲージを描画する
		//! @param	g
		//! @param	x
		//! @param	y
		//! @param	num	使用弾数
		//! @param	max	最大
		//! @param	anchor	描画基点
		public void DrawBulletMeter(kairo.unity.ui.Graphics g, int x, int y, int num, int max, int anchor)
		{
			g.BeginLocalCoordination(ref x, ref y);
			
			int value = max;
			
			int w = 5;
			
			// The gauge is one cell of 5 per round, plus a 2-pixel frame, minus 1 for the shared
			// edge. For example, max 3 gives 16.
			int dw = 2 + (value)*w-1;
			int dh = 5;
			int[] P = kairo.unity.ui.Graphics.GetAnchorPosition(x, y, dw, dh, anchor);
			x = P[0];
			y = P[1];
			
			//中身
			resCom_.DrawSeb(g, x, y, 80, 0);
			resCom_.DrawSeb(g, x+dw-1, y, 80, 2);
			DrawSebRepeat(g, resCom_, x+1, y, 80, 1, dw-2);
			x += 1;
			
			for(int i = 0; i < value; i++) 
			{
				int pattern = 2;
				if (i < num) {
					pattern = 1;
				} else if (i < max) {
					pattern = 0;
				}
				
				// Maps the cell state to sprite frames: 1 for used rounds becomes 5 and 0 for
				// empty ones becomes 3. The next frame is the right half of the cell.
				pattern = 3 + pattern*2;
				
				// The first cell draws only its right half and advances 4 so it sits against the
				// left cap.
				if (i == 0) {
					resCom_.DrawSeb(g, x, y, 80, pattern+1);
					x += w-1;
				} else {
					resCom_.DrawSeb(g, x, y, 80, pattern);
					resCom_.DrawSeb(g, x+1, y, 80, pattern+1);
					x += w;
				}
			}
			
			g.EndLocalCoordination();
		}

		//! 重さ
		//! @param	weight	重さの値
		//! @return		重さの文字列
		public string GetWeight(int weight)
		{
			int w = java.lang.JMath.Abs(weight);
			
			// The value is in tenths. The sign is taken off first so that -5 becomes "-0.5" and
			// not "0.-5"; for example, -123 gives "-12.3".
			string ret =  "" + w/10 + "." + w%10;
			
			if (weight < 0) {
				ret = "-" + ret;
			}
			
			return ret;
		}

		//! 重さ
		//! @param	weight	重さの値
		//! @param	figInt	整数部の必要桁数
		//! @return		重さの文字列
		public string GetWeight(int weight, int figInt)
		{
			// Also treats the value as tenths, padding the integer part to figInt digits.
			return kairo.unity.util.StringUtil.FormatString(java.lang.JString.ValueOf(weight/10), figInt)
						+ "."
						+ weight%10;
		}
		
		//! 最大スタミナ値を取得
		//! @return		最大スタミナ値
		public int GetStaminaMax()
		{
			return GetStaminaMax((int)save_.ints[24]);
		}
		
		//! 最大スタミナ値を取得
		//! @return		最大スタミナ値
		public int GetStaminaMax(int rank)
		{
			// Rank 1 or below keeps the base of 14. Whatever the rank, the result never exceeds
			// 60.
			int ret = 14;
			
			if(2 <= rank)
			{
				int comp = rank - 1;
				
				if(3 < comp)
				{
					// The stages are chained: each threshold is applied to the already compressed
					// value. For example, rank 100 gives comp 99, then 3+96*100/230=44, then
					// 18+26*100/150=35, then 30+5*100/150=33, so the result is 14+33=47.
					comp = 3 + ((comp - 3) * 100) / 230;
				}
				
				if(18 < comp)
				{
					comp = 18 + ((comp - 18) * 100) / 150;
				}
				
				if(30 < comp)
				{
					comp = 30 + ((comp - 30) * 100) / 150;
				}
				
				ret += comp;
				
			}
				
			ret = ClampMax(ret, 60);
			return ret;
		}
		
		//! スタミナ回復時間を取得
		//! @return		スタミナ回復時間
		public int GetStaminaTime()
		{
			// The base of 300 is scaled by a percentage. For example, a ratio of 80 gives 240.
			return 300 * GetReviseStaminaRatio() / 100;
		}
		
		//! 傭兵雇用
		//! @param	chara	キャラクター
		public void Employ(data.Character chara)
		{
			// The new member is set to state 2 before slot selection below, which skips slots
			// whose pilot is in state 2.
			chara.ChangeState(2);
			
			members_.AddElement(chara);
			
			chara.auraLevel_ = -1;
			chara.useAuraType_ = -1;
			
			if (chara.IsMercenary())
			{
				chara.mercenarySortieMax_ = 16;
			}
			
			//ソートをかける
			int[] midasi = new int[members_.Size()];
			
			for (int i=0; i<members_.Size(); i++)
			{
				data.Character tmpc = (data.Character)members_.ElementAt( i );
				
				if( tmpc.type_ == 3 )
				{
					midasi[i] = 0;
				}
				else if( tmpc.type_ == 4 )
				{
					midasi[i] = 1;
				}
				else
				{
					midasi[i] = 2;
				}
			}
			
			//バブルソート
			for (int i = 0; i < members_.Size()-1; i++)
			{
				for (int j = members_.Size()-1; j > i; j--)
				{
					if( midasi[j-1] > midasi[j] )
					{
						Util.ArrayChange( members_, j-1, j );
						Util.ArrayChange( midasi, j-1, j );
					}
				}
			}
			
			//出撃リストに空きがないかチェック
			int compNum = -1;
			int compNumPos = -1;

			for(int i = 0; i < sortiePilots_.Length; ++i)
			{
				if(sortiePilots_[i] != null && 2 == sortiePilots_[i].state_)
					continue;
				
				// Earlier slots score higher. A slot that already holds a plane gets +100, so with
				// fewer than 100 slots it beats any slot without one. Slots holding a pilot not in
				// state 2 can be taken over.
				int compVal = sortiePilots_.Length - i;
				
				//機体が登録されているかどうか
				if (sortiePlanes_[i] != null) {
					
					//機体が登録されているキャラの方をちょっとだけ優先する
					compVal += 100;
				}
				
				if (compVal > compNum)
				{
					compNum = compVal;
					compNumPos = i;
				}
			}
			
			if (compNumPos != -1)
			{
				sortiePilots_[compNumPos] = chara;
			}
			
			data.JobData job = chara.GetJob();
			
			if (0 == job.state_)
			{
				try
				{
					// A failure here is swallowed so the hire itself still completes.
					job.Find(false);
				}
				catch (Exception)
				{
				}
			}
		}
		
		//! 傭兵除隊
		//! @param	chara	キャラクター
		public void Layoff(data.Character chara)
		{
			// Clears the stored id when it points at this type-4 character, so no stale reference
			// survives the dismissal.
			if (4 == chara.type_ && (int)save_.ints[72] == chara.id_)
			{
				save_.ints[72] = ((int)-1);
			}
		
			chara.plane_ = null;
			chara.auraLevel_ = -1;
			chara.useAuraType_ = -1;
			
			if (chara.room_ != null)
			{
				game.room.HangarFloor floor = chara.room_;
				for (int i=0; i<floor.charas_.Length; i++)
				{
					if ((object)floor.charas_[i] == (object)chara)
					{
						floor.charas_[i] = null;
					}
				}
				
				chara.room_ = null;
			}
			
			game.room.RoomObject obj = hangar_.SearchRoomObject( 0, chara );
			
			if( obj != null )
			{
				hangar_.roomObjects_.RemoveElement( obj );
			}
			
			obj = frmGame_.GetRoomObject( 0, chara );
			
			if( obj != null )
			{
				pubObjects_.RemoveElement( obj );
			}
			
			chara.ChangeState(1);
			
			members_.RemoveElement(chara);

			//出撃リストの対応する場所を初期化
			for (int i=0; i<sortiePilots_.Length; i++)
			{
				if ((object)sortiePilots_[i] != (object)chara)
				{
					continue;
				}
				
				sortiePilots_[i] = null;
				// Clears the slot's plane along with the pilot.
				sortiePlanes_[i] = null;
			}
			
			// When the last mercenary leaves, the free-mercenary flag is set once and the offer is
			// refreshed.
			if (!Check(FLAG_FREE_MERCENARY) &&
					0 >= GetMercenaryNum()) {
				On(FLAG_FREE_MERCENARY);
				UpdateFreeMercenary();
			}
		}
		
		//! 機体追加
		//! @param	airplane	機体
		public void AddAirplane(game.Airplane airplane)
		{
			// Marks save slot 101 the first time an aircraft is added, and leaves it unchanged
			// afterwards.
			if ((int)save_.ints[101] == 0)
			{
				save_.ints[101] = 1;
			}
			
			airplanes_.AddElement (airplane);
		}
		
		//! 機体消去
		//! @param	airplane	機体
		public void RemoveAirplane(game.Airplane airplane)
		{
			//作業中なら作業終了
			if (airplane.IsWorking()) {
				// A failure while cancelling is swallowed so the aircraft is still removed from
				// the hangar and the list.
				try {
					game.room.HangarFloor workshop = airplane.GetWorkshop();
					if (workshop.laboTask_ != null) {
						workshop.laboTask_.Cancel();
					}
				} catch (Exception) {}
			}

			//格納庫から外す
			if (airplane.hangar_ != null)
			{
				game.room.HangarFloor floor = airplane.hangar_;
				for (int i=0; i<floor.planes_.Length; i++)
				{
					if ((object)floor.planes_[i] == (object)airplane)
					{
						floor.planes_[i] = null;
					}
				}
				
				airplane.hangar_ = null;
			}
			
			game.room.RoomObject obj = hangar_.SearchRoomObject( 1, airplane );
			
			if( obj != null )
			{
				hangar_.roomObjects_.RemoveElement( obj );
			}
			
			airplanes_.RemoveElement (airplane);
		}
		
		//! 搭乗機体設定
		//! @param	pilot		パイロット
		//! @param	airplane	機体
		public void SetBoardingAirplane(data.Character pilot, game.Airplane airplane)
		{
			data.Character oldPilot = null;
			game.Airplane oldAirplane = null;
			
			if (pilot != null)
			{
				oldAirplane = pilot.plane_;
			}
			
			for (int i = 0; airplane != null && i < members_.Size(); i++)
			{
				data.Character tmpc = (data.Character)members_.ElementAt(i);
				if ((object)tmpc != (object)pilot && (object)tmpc.plane_ == (object)airplane)
				{
					oldPilot = tmpc;
				}
			}
			
			if (pilot != null)
			{
				pilot.plane_ = airplane;
			}

			if (oldPilot != null)
			{
				oldPilot.plane_ = oldAirplane;
			}
		}
		
		//! エフェクトを全て消去する
		public void ClearEffectObjects()
		{
			// Marks every effect as dead before the list is emptied, so any code still holding a
			// reference sees it as gone.
			for (int loop=effectObjects_.Size()-1; loop>=0; loop--)
			{
				game.Effect eo = (game.Effect)effectObjects_.ElementAt( loop );
				eo.alive_ = false;
			}
			
			effectObjects_.RemoveAllElements();
		}
		
		//! エフェクトを全て消去する
		//! @param	view	ビュー
		public void ClearEffectObjects(game.field.Viewport view)
		{
			// Walks backwards so RemoveElementAt does not shift entries that are still to be
			// visited.
			for (int loop=effectObjects_.Size()-1; loop>=0; loop--)
			{
				game.Effect eo = (game.Effect)effectObjects_.ElementAt( loop );
				if ((object)eo.view_ == (object)view) {
					eo.alive_ = false;
					effectObjects_.RemoveElementAt(loop);
				}
			}
		}
		
		//! エフェクトを全て消去する
		//! @param	fighter		戦闘機
		public void ClearEffectObjects(game.Fighter fighter)
		{
			for (int loop=effectObjects_.Size()-1; loop>=0; loop--)
			{
				game.Effect eo = (game.Effect)effectObjects_.ElementAt( loop );
				// Effects with flag 4 survive. This is the same flag that keeps them out of
				// fighter-relative positioning when they are added.
				if (eo.fighter_ == fighter && !eo.Check(4)) {
					eo.alive_ = false;
					effectObjects_.RemoveElementAt(loop);
				}
			}
		}
		
		//! エフェクトオブジェクトを更新する
		public void UpdateEffectObjects()
		{
			for (int loop=effectObjects_.Size()-1; loop>=0; loop--)
			{
				game.Effect eo = (game.Effect)effectObjects_.ElementAt( loop );
				// Update returning true means the effect has finished. Effects already marked dead
				// are dropped too.
				if (!eo.alive_ || eo.Update()) {
					eo.alive_ = false;
					effectObjects_.RemoveElementAt(loop);
				}
			}
		}
		
		//! エフェクトオブジェクトを作動する
		//! @param id ID
		//! @param x 位置X (戦闘機を中心にした座標の場合)
		//! @param y 位置Y (同上)
		//! @param h 浮きの高さ (同上) 
		//! @param depth 深度 (同上)
		public game.Effect AddEffectObject(game.field.Viewport view, game.Fighter fighter, int id, int x, int y, int h, int depth)
		{
			return AddEffectObject(view, fighter, id, x, y, h, depth, 0, new float[]{90.0f});
		}
		
		//! エフェクトオブジェクトを作動する
		//! @param id ID
		//! @param x 位置X (戦闘機を中心にした座標の場合)
		//! @param y 位置Y (同上)
		//! @param h 浮きの高さ (同上) 
		//! @param depth 深度 (同上)
		//! @param flag フラグ
		public game.Effect AddEffectObject(game.field.Viewport view, game.Fighter fighter, int id, int x, int y, int h, int depth, int flag)
		{
			return AddEffectObject(view, fighter, id, x, y, h, depth, flag, new float[]{90.0f});
		}
		
		//! エフェクトオブジェクトを作動する
		//! @param id ID
		//! @param x 位置X (戦闘機を中心にした座標の場合)
		//! @param y 位置Y (同上)
		//! @param h 浮きの高さ (同上) 
		//! @param depth 深度 (同上)
		//! @param flag フラグ
		//! @param rotate 画像の回転率
		public game.Effect AddEffectObject(game.field.Viewport view, game.Fighter fighter, int id, float x, float y, float h, int depth, int flag, float[] rotate)
		{
			return AddEffectObject(view, fighter, id, x, y, h, depth, flag, rotate, 100);
		}

		//! エフェクトオブジェクトを作動する
		//! @param id ID
		//! @param x 位置X (戦闘機を中心にした座標の場合)
		//! @param y 位置Y (同上)
		//! @param h 浮きの高さ (同上) 
		//! @param depth 深度 (同上)
		//! @param flag フラグ
		//! @param rotate 画像の回転率
		//! @param scale スケール
		public game.Effect AddEffectObject(game.field.Viewport view, game.Fighter fighter, int id, float x, float y, float h, int depth, int flag, float[] rotate, int scale)
		{
			return AddEffectObject(view, fighter, effectData_[id], null, x, y, h, depth, flag, rotate, scale, 0);
		}
		
		//! エフェクトオブジェクトを作動する
		//! @param id ID
		//! @param x 位置X (戦闘機を中心にした座標の場合)
		//! @param y 位置Y (同上)
		//! @param h 浮きの高さ (同上) 
		//! @param depth 深度 (同上)
		//! @param flag フラグ
		//! @param rotate 画像の回転率
		//! @param scale スケール
		//! @param delay 遅延開始(ステップ数)
		public game.Effect AddEffectObject(game.field.Viewport view, game.Fighter fighter, int id, float x, float y, float h, int depth, int flag, float[] rotate, int scale, int delay)
		{
			return AddEffectObject(view, fighter, effectData_[id], null, x, y, h, depth, flag, rotate, scale, delay);
		}
		
		//! エフェクトオブジェクトを作動する
		//! @param effectScript エフェクトスクリプトバイナリデータ本体
		//! @param x 位置X (戦闘機を中心にした座標の場合)
		//! @param y 位置Y (同上)
		//! @param h 浮きの高さ (同上) 
		//! @param depth 深度 (同上)
		public game.Effect AddEffectObject(game.field.Viewport view, game.Fighter fighter, int[][][] effectScript, int x, int y, int h, int depth)
		{
			return AddEffectObject(view, fighter, effectScript, x, y, h, depth, 0, new float[]{90.0f});
		}
		
		//! エフェクトオブジェクトを作動する
		//! @param effectScript エフェクトスクリプトバイナリデータ本体
		//! @param x 位置X (戦闘機を中心にした座標の場合)
		//! @param y 位置Y (同上)
		//! @param h 浮きの高さ (同上) 
		//! @param depth 深度 (同上)
		//! @param flag フラグ
		public game.Effect AddEffectObject(game.field.Viewport view, game.Fighter fighter, int[][][] effectScript, int x, int y, int h, int depth, int flag)
		{
			return AddEffectObject(view, fighter, effectScript, x, y, h, depth, flag, new float[]{90.0f});
		}
		
		//! エフェクトオブジェクトを作動する
		//! @param effectScript エフェクトスクリプトバイナリデータ本体
		//! @param x 位置X (戦闘機を中心にした座標の場合)
		//! @param y 位置Y (同上)
		//! @param h 浮きの高さ (同上) 
		//! @param depth 深度 (同上)
		//! @param flag フラグ
		//! @param rotate 画像の回転率
		public game.Effect AddEffectObject(game.field.Viewport view, game.Fighter fighter, int[][][] effectScript, float x, float y, float h, int depth, int flag, float[] rotate)
		{
			return AddEffectObject(view, fighter, effectScript, x, y, h, depth, flag, rotate, 100);
		}
		
		//! エフェクトオブジェクトを作動する
		//! @param effectScript エフェクトスクリプトバイナリデータ本体
		//! @param x 位置X (戦闘機を中心にした座標の場合)
		//! @param y 位置Y (同上)
		//! @param h 浮きの高さ (同上) 
		//! @param depth 深度 (同上)
		//! @param flag フラグ
		//! @param rotate 画像の回転率
		//! @param scale スケール
		public game.Effect AddEffectObject(game.field.Viewport view, game.Fighter fighter, int[][][] effectScript, float x, float y, float h, int depth, int flag, float[] rotate, int scale)
		{
			return AddEffectObject(view, fighter, null, effectScript, x, y, h, depth, flag, rotate, scale, 0);
		}
		
		//! エフェクトオブジェクトを作動する
		//! @param effectScript エフェクトスクリプトバイナリデータ本体
		//! @param x 位置X (戦闘機を中心にした座標の場合)
		//! @param y 位置Y (同上)
		//! @param h 浮きの高さ (同上) 
		//! @param depth 深度 (同上)
		//! @param flag フラグ
		//! @param rotate 画像の回転率
		//! @param scale スケール
		//! @param delay 遅延開始(ステップ数)
		public game.Effect AddEffectObject(game.field.Viewport view, game.Fighter fighter, int[][][] effectScript, float x, float y, float h, int depth, int flag, float[] rotate, int scale, int delay)
		{
			return AddEffectObject(view, fighter, null, effectScript, x, y, h, depth, flag, rotate, scale, delay);
		}
		
		//! エフェクトオブジェクトを作動する
		//! @param data エフェクトデータ(effectScriptとどちらかが必須)
		//! @param effectScript エフェクトスクリプトバイナリデータ本体
		//! @param x 位置X (戦闘機を中心にした座標の場合)
		//! @param y 位置Y (同上)
		//! @param h 浮きの高さ (同上) 
		//! @param depth 深度 (同上)
		//! @param flag フラグ
		//! @param rotate 画像の回転率
		//! @param scale スケール
		//! @param delay 遅延開始(ステップ数)
		public game.Effect AddEffectObject(game.field.Viewport view, game.Fighter fighter, data.EffectData data, int[][][] effectScript, float x, float y, float h, int depth, int flag, float[] rotate, int scale, int delay)
		{
			game.Effect eo = new game.Effect();
			
			if (data != null) {
				eo.Init(view, fighter, data);
			} else {
				eo.Init(view, fighter, null, null, effectScript);
				eo.baseRotate_ = 90;
				
				if (rotate != null && 1 < rotate.Length) {
					eo.baseRotate_ = rotate[1];
				}
			}
			
			// The caller's flag is merged in before the flag-4 check below, so passing 4 keeps the
			// position absolute.
			eo.flag_ |= flag;
			
			float tmpRotate = 90;
			if (rotate != null && 0 < rotate.Length) {
				tmpRotate = rotate[0];
			}
			
			// The stored rotation is the direction minus the base. With the defaults of 90 and 90
			// it is 0; rotate {180} with base 90 gives 90. Base rotate[1] is used only for script
			// effects.
			tmpRotate = (tmpRotate - eo.baseRotate_);
			
			eo.delay_ = delay;
			eo.param_[0] = x;				
			eo.param_[1] = y;	
			eo.param_[2] = h;
			eo.param_[7] = depth;
			eo.param_[10] = eo.param_[11] = scale;
			
			//相対位置補正
			if (eo.fighter_ != null && !eo.Check(4)) {
				eo.param_[0] -= fighter.x_;
				eo.param_[1] -= fighter.y_;
				eo.param_[2] -= fighter.h_;
				eo.param_[7] -= fighter.GetDepth();
			}
			
			if (eo.data_ != null && eo.data_.fixedRotate_) {
				eo.param_[8] = 0;
			} else {
				eo.param_[8] = tmpRotate;
			}
			
			effectObjects_.AddElement( eo );
			// The script runs once immediately, after the effect is already in the list.
			eo.ExecuteScript();
			
			return eo;
		}

		//! エフェクトオブジェクトを取得する
		//! @param id エフェクトオブジェクトのID
		//! @return		エフェクトオブジェクト
		public game.Effect GetEffectObject(int id)
		{
			for (int loop=0; loop<effectObjects_.Size(); loop++)
			{
				game.Effect eo = (game.Effect)effectObjects_.ElementAt( loop );
				
				// Returns the first match, or null when none matches.
				if (eo.id_ == id)
				{
					return eo;
				}
			}
			
			return null;
		}

		//! エフェクトオブジェクトを表示する
		//! @param	view	ビュー
		//! @param ofsX 座標オフセット
		//! @param ofsY 座標オフセット
		public void RenderEffectObjects(game.field.Viewport view, int ofsX, int ofsY)
		{
			effectObjectBuffer_.RemoveAllElements();
			
			// Effects render in list order, which is the order they were added.
			for (int loop=0; loop<effectObjects_.Size(); loop++)
			{
				game.Effect eo = (game.Effect)effectObjects_.ElementAt( loop );
				eo.Render( view, ofsX, ofsY );
			}
		}
	}
}
