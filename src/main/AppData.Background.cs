/*
 * Builds the per-frame background for a field and also holds effect-event, lookup, UI and
 * quest-scheduling helpers of AppData. RenderZBackGround reads the view rectangle and camera,
 * picks the landform's ground, pattern and sky resources, then queues each visible piece with
 * InsertGameObject, where the depth argument orders ground, slopes, lightning, structure layers
 * and stars. UpdateQuest expires and reposts quests in questList_ from questData_ timing, creates
 * daily random quests for the hours passed since save_.lngs[5], and completes at most one invested
 * quest per call. AddRandomQuest weights quest types by how many of each are already listed.
 */
using data;
using game;
using game.field;
using kairo.unity.ui;
using kairo.unity.graph;
using kairo.unity.util;
using kairo.common.cfg;
using System;
using kairo.unity.math;
using java.util;

namespace main
{
	public partial class AppData : SaveRecorder
	{

		//----------------------------------------
		// メソッド(描画)
		//----------------------------------------

		/** 地面を作成する。カメラでの表示位置を自動計算する。 
		 * @param	view	ビューポート
		 * @param	field	フィールドデータ
		 * @param	count	フレームカウンタ
		 */
		public void RenderZBackGround(Viewport view, Field field, int count )
		{
			// rect is read as [left, top, width, height]: vxmax is its right edge and
			// rect[1]+rect[3] its bottom.
			int[] rect = view.GetViewRect();
			int vwidth = rect[2];
			int vxmax = rect[0] + rect[2];
			int scroll = view.scroll_;
			float[] cam = view.GetCamera();
			// cx, cy are the screen point of world origin, the view centre shifted by camera x
			// plus scroll and by camera y, with altitude cam[2] added to y. Example: rect
			// {0,0,240,320}, cam {100,50,0}, scroll 0 gives cx = 120-100 = 20 and cy = 160-50 =
			// 110.
			int cx = rect[0] + rect[2]/2 - (int)(cam[0] + scroll);
			int cy = rect[1] + rect[3]/2 - (int)cam[1] + (int)cam[2];	// 画面中央を地平線にする補正込

			AreaData area = field.data_;
			int landform = field.landform_;
			int[] land = AreaData.LANDFORMRESOURCES [ landform ];
			int res = land [ 0 ];
			int lay = land [ 1 ];
			int skyObj = land [ 2 ];
			// Altitude of 1500 or more switches landform 3 to its space variant: another ground
			// frame, sky object 21 and a depth window for lightning.
			bool inSpace = cam[2] >= 1500;
			
			/***** 地面 *****/
			if ( res != -1 )
			{
				// Ground height comes from Graph.Easing between the view's bottom edge and
				// rect[1]+r1[3], driven by altitude cam[2] over a span of 3000.
				int[] r1 = Util.GetBoundingRect( resStage_.seb[ res ], 0 );
				int ypos = Graph.Easing(
					rect[1] + rect[3],
					rect[1] + r1[3],
					3000,
					(int)cam[2],
					0
				);
				// This ground does not scroll; copies are laid edge to edge from the view's left
				// edge, one bounding-rect width apart.
				for ( int x = rect[0]; x < vxmax; x += r1[2] )
				{
					InsertGameObject(
						0,
						8,
						0,
						-2000000,
						res,
						0,
						x,
						ypos );
				}
			}
			else if( landform == 3 )
			{
				// Landform 3 has no ground entry in the table, so resource 24 is used, frame 0 in
				// space and frame 1 otherwise.
				res = 24;
				
				int land1Index = inSpace ? 0 : 1;
				
				int[] r1 = Util.GetBoundingRect( resStage_.seb[ res ], land1Index );
				// The ground scrolls at 1/100 of the camera, so it barely moves against the other
				// layers.
				int cscroll = (int)(cam[0] + scroll) * 1 / 100;
				// C# remainder keeps the dividend's sign, so the check below moves the first tile
				// to at or left of the edge. Example: width 100, cscroll 250 gives x = -50;
				// cscroll -30 gives 30, then -70.
				int x = -cscroll % r1[2];
				if( x > 0 ) x -= r1[2];
				x += rect[0];
				for( ; x < vxmax; x += r1[2] )
				{
					// 表示窓に入ってやしないか？
					if( !KairoMath.CheckHitRect(
						x + r1[0],
						rect[1] + r1[1],
						r1[2],
						r1[3],
						rect[0],
						rect[1],
						rect[2],
						rect[3]))
						continue;

					
					InsertGameObject(
						0,
						8,
						0,
						-2000000,
						res,
						land1Index,
						x,
						rect[1] );
				}
			}
			
			
			// The pattern is filled just above the horizon; a second frame, when the resource has
			// one, goes in front at depth -80000 behind the first's -400000.
			if ( lay != -1 )
			{
				InsertGameObjectFill( rect, lay, 0, cx, cy-40, -400000 );
				if( 1 < resStage_.seb[lay].GetMaxFrame() )
				{
					InsertGameObjectFill( rect, lay, 1, cx, cy-40, -80000 );
				}
			}

			// 宇宙のときはお空をサハラへ・・・
			if( landform == 3 && inSpace )
			{
				skyObj = 21;
			}
			
			/***** スロープ *****/
			if ( skyObj != -1 )
			{
				// Slope rows are laid from camera y snapped to a multiple of 50 by integer
				// division. Example: cam[1] = 130 gives 130 / -50 * -50 = 100, so off = 130 and
				// rows go 130, 80, 30, and so on.
				int len = -50;
				int off = 30 + (int)cam[1] / len * len;
				int num = 11;
				
				// 砂は一個余分に・・・
				if ( landform == 3 )
				{
					num = 5;// 4番目のレイヤまでに　おさめる
					len = -100;
				}
					
				for ( int i=0; i<num; ++i )
				{
				int ypos = off + i*len;
					// Normally every three rows share a frame (rows 0-1 frame 0, rows 2-4 frame
					// 1); landform 3 gives each row its own frame, and the clamp keeps the index
					// within the resource.
					int frame = (i+1)/3;
					
					if( landform == 3 ) frame = i;
					
					frame = Clamp( frame, 0, resStage_.seb[skyObj].GetMaxFrame()-1 );
					
					// mm is the distance handed to GetPerspectiveRender; landform 3 pushes it back
					// by a quarter of the view height.
					int mm = 2960;
					if ( landform == 3 )
					{
					 mm = 3000 + rect[3]/4;	// 浜辺がこんだけ遠景で始まってる

					}
					// The result is used as pr[0] horizontal offset and pr[1]-pr[2] vertical
					// offset from the horizon point cy.
					float[] pr = this.GetPerspectiveRender( -(cam[0]+scroll), ypos, mm, 0f, cam[1], cam[2] );

					int[] r1 = Util.GetBoundingRect( resStage_.seb[skyObj], frame );
					int mw = r1[2];
					
					int yy = cy + (int)(pr[1] - pr[2]);
					// The offset is wrapped by the view width, then copies are stepped by the
					// image width until past the right edge.
					int xx = (int)pr[0] % vwidth;
					if( xx > 0 ) xx -= vwidth;
					for ( xx += rect[0]; xx < vxmax; xx += mw )
					{
						// 表示窓に入ってやしないか？
						if( !KairoMath.CheckHitRect(
							xx + r1[0],
							yy + r1[1],
							r1[2],
							r1[3],
							rect[0],
							rect[1],
							rect[2],
							rect[3]))
							continue;

						// Depth grows with the row's y, so rows further down sort in front.
						InsertGameObject( 
							0,
							8,
							0,
							ypos * 200,
							skyObj,
							frame,
							xx,
							yy
							);
					}
				}
			}// スロープ終

			/***** 落雷 *****/
			if( landform == 3 )
			{
				// Each entry is int[]: r[0] 1 for a strike or else an aftermath, r[1] frame, r[2]
				// x, r[3] y, r[4] fade input, r[5] parallax percent where 0 means camera-only
				// perspective.
				for( int i=0; i<view.lightnings_.Size(); ++i )
				{
					int[] r = (int[])view.lightnings_.ElementAt(i);
					float uDepth = r[3] - cam[1];
					
					int imageId = 0;
					int imageFrame = 0;
					int alpha = 2000;
					int zdepth = 0;
					if( r[0] == 1 )
					{
						// 落雷
						imageId = 13;
						imageFrame = r[1];
						
						// In space only strikes whose y lies between 0 and 400 below the camera y
						// are drawn.
						if( inSpace && ( uDepth > 0f || uDepth < -400f ) ) continue;
						
						zdepth = (r[3] + 50)*200;
						if( !inSpace ) imageFrame += 3;//最初の3つアルファだからｶｯﾄ
					}
					else
					{
						// 余波
						imageId = 57;
						imageFrame = r[1];

						if( inSpace && ( uDepth > 0f || uDepth < -400f ) ) continue;
						
						zdepth = (r[3] + 100)*200;
						
					}
					
					// Alpha starts at 2000 plus an eased term of r[4]; it is written into slot 14
					// of the inserted object after InsertGameObject returns its index.
					alpha += Graph.Easing( 255,0, 4, r[4], -80 );
					
					int[] r1 = Util.GetBoundingRect( resStage_.seb[imageId], imageFrame );
					
					if( inSpace )
					{
						// Same distance as the landform 3 slopes plus 20, with camera x plus
						// scroll passed as the camera offset instead of as negated x.
						int mm = 3000 + rect[3]/4 + 20;	// 浜辺がこんだけ遠景で始まってる
						float[] pr = this.GetPerspectiveRender( r[2], r[3], mm, cam[0]+scroll, cam[1], cam[2] );
	
						int xx = cx + (int)pr[0];
						int yy = cy + (int)(pr[1] - pr[2]);
						
						if( !KairoMath.CheckHitRect(
							xx + r1[0],
							yy + r1[1],
							r1[2],
							r1[3],
							rect[0],
							rect[1],
							rect[2],
							rect[3]))
							continue;
	
						int g = InsertGameObject( 
							0,
							8,
							0,
							zdepth,
							imageId,
							imageFrame,
							xx,
							yy
							);
						
						gameObjects_[0][g][14] = alpha;
						
					}
					else if( r[5] == 0 )
					{
						// 伸び縮みしないモノ
						// カメラだけに反応（自機の位置には無反応）
						float[] pr = this.GetPerspectiveRender( r[2], r[3], 0, cam[0], cam[1], cam[2] );

						// This path does no visibility test; every entry reaching it is inserted.
						int g = InsertGameObject( 
							0,
							8,
							0,
							zdepth,
							imageId,
							imageFrame,
							cx + (int)pr[0],
							cy + (int)(pr[1] - pr[2])
							);
						
						gameObjects_[0][g][14] = alpha;

					}
					else
					{
						// Horizontal position moves with r[5] percent of the camera. Example:
						// camera x 400, r[5] 50, r[2] 300, view {0,0,240,...} gives xx = 200 and
						// xr = 120 - (200-300) = 220.
						int xx = (int)(cam[0] + scroll) * r[5] / 100;
						int xr = rect[0] + rect[2]/2 - (xx - r[2]);
						int yr = r[3];

						if( r[0] == 1 )
						{
							// Strikes with slower parallax go further back, and their y is
							// relative to the horizon; aftermaths keep absolute y and sit at the
							// back at -1800000.
							if( r[5] <= 50 ){
								zdepth = -500000;
							}else{
								zdepth = -100000;
							}
							yr += cy;
						}
						else
						{
							zdepth = -1800000;
						}
						
						if( !KairoMath.CheckHitRect(
							xr + r1[0],
							yr + r1[1],
							r1[2],
							r1[3],
							rect[0],
							rect[1],
							rect[2],
							rect[3]))
							continue;

						int g = InsertGameObject( 
							0,
							8,
							0,
							zdepth,
							imageId,
							imageFrame,
							xr, yr
							);
						
						gameObjects_[0][g][14] = alpha;
					
					}
					
				}
			}
			
			
			/***** レイヤー *****/
			for ( int i=0; i<field.structureTable_.Size(); ++i )
			{
				// Each structure row: r[0] resource, r[1] frame or -1 to animate, r[2] x offset,
				// r[3] y, r[4] layer, r[5] y lift, r[6] parallax percent, r[7] spacing, r[8]
				// copies per group, r[9] group width, r[10] phase, r[11] hold.
				int[] r = (int[])field.structureTable_.ElementAt(i);
				Seb seb = resStage_.seb[ r[ 0 ] ];
				int frame = r[ 1 ];

				// 数回更新ごとに切り替える
				if ( frame == -1 )
				{
					int ct = r[ 10 ];
					if ( ct < 0 )
					{
						// A negative phase is turned positive as |maxFrame*r[11] - ct| so the
						// modulo below stays non-negative.
						ct = Math.Abs(
							seb.GetMaxFrame() * r[ 11 ]	- ct
						);
					}
					
					// Each frame lasts r[11]+1 counts. Example: ct 2, count 10, r[11] 3, 4 frames
					// gives (12/4) % 4 = 3.
					frame = ( ( ct + count ) / ( r[ 11 ] + 1 ) ) % seb.GetMaxFrame();
				}

				int[] r1 = Util.GetBoundingRect( seb, frame );
				int ypos = r[ 3 ];
				
				// Depth is layer*200 plus y*10; insertion later subtracts x/10 so items further
				// right sort slightly back.
				int lyr = r[ 4 ] * 200 + ypos * 10;

				// きっちり画面の下端に表示する
				if ( r[ 6 ] > 100 )
				{
					// Parallax above 100 pins the row to view.groundWidth_ minus 40 and bases
					// depth on that y alone.
					ypos = view.groundWidth_ - 40 + r[ 3 ];
					lyr = ypos * 200;
				}

				int scr = (int)(cam[0] + scroll) * r[ 6 ] / 100;
				int xpos = rect[0] + rect[2]/2 - scr;
				
				// 画像の繰り返し描画
				if( r[8] != -1 )
				{
					
					int slideWidth = r[9];
					if( slideWidth <= 0 ) break;	// 分母がｾﾞﾛは見逃せません　ﾌﾞﾁｺﾛ✩

					// Group start is wrapped to at or left of the view, using r[2] as offset and
					// r[9] as the group period.
					xpos = ( rect[2]/2 - scr + r[2] ) % slideWidth;
					
					if( xpos > 0 ) xpos -= slideWidth;
					
					xpos += rect[0];
					
					int a = 0;
					int ypos_ = cy + ypos - r[ 5 ];
					
					while ( true )
					{
						// Within a group r[8] copies are spaced r[7] apart, then the start jumps
						// by r[9]. Example: r[8] 3, r[7] 40, r[9] 200 gives 0, 40, 80, 200, 240,
						// 280.
						int xpos_ = xpos + a * r[7];
						// The stop test uses the group start, not the copy position, so a group
						// that begins in view is finished in full.
						if ( rect[0] + rect[2] <= xpos + r1[0] ) break;

						// 表示窓に入ってやしないか？
						if( KairoMath.CheckHitRect(
							xpos_ + r1[0],
							ypos_ + r1[1],
							r1[2],
							r1[3],
							rect[0],
							rect[1],
							rect[2],
							rect[3]))
						{
							InsertGameObject( 
								0,
								8,
								0,
								lyr - xpos_/10,
								r[0],
								frame,
								xpos_,
								ypos_ );
						}


						++a;
						if ( a >= r[ 8] )
						{
							xpos += r[ 9 ];
							a = 0;
						}
					}
				}
				// 伸び縮み
				else if( r[ 7 ] != -1 )
				{
					// Here r[7] is the single repeat period; positions are relative to rect[0] and
					// run until one period past the right edge.
					xpos = ( xpos + r[ 2 ] ) % r[ 7 ];
					if( xpos > 0 ) xpos -= r[ 7 ];
					
					int ypos_ = cy + ypos - r[ 5 ];
					
					for ( ; xpos < rect[2] + r[7]; xpos += r[ 7 ] )
					{
						int xpos_ = rect[0] + xpos;
						
						// 表示窓に入ってやしないか？
						if( KairoMath.CheckHitRect(
							xpos_ + r1[0],
							ypos_ + r1[1],
							r1[2],
							r1[3],
							rect[0],
							rect[1],
							rect[2],
							rect[3]))
						{
							InsertGameObject( 
								0,
								8,
								0,
								lyr - xpos_/10,
								r[0],
								frame,
								xpos_,
								ypos_ );
						}
					}
				}
			}


			/***** 星空 *****/
			if ( field.starlitSkyTable_ != null )
			{
				// Stars scroll at 1/1000 of the camera and shift with altitude at 1/100, over
				// cells 20 pixels square.
				int xc = (int)(cam[0] + scroll) * 1 / 1000;
				int yc = (int)(-cam[2]) * 10 / 1000;

				// Subtracting 19 before dividing floors negatives. Example: xc = -5 gives -24/20 =
				// -1, not 0.
				int xpos = ( xc < 0 ? xc - 20 + 1 : xc ) / 20;
				int ypos = ( yc < 0 ? yc - 20 + 1 : yc ) / 20;
				// Cells needed to cover the view, rounded up, plus one for the partial cell at the
				// edge.
				int w = ( rect[ 2 ] + (20-1) ) / 20 + 1;
				int h = ( rect[ 3 ] + (20-1) ) / 20 + 1;

				int xx = -xc;
				int yy = -yc;
				int shooting = resStage_.seb [ 54 ].GetMaxFrame ();
				for ( int x=0; x<w; ++x )
				{
					for ( int y=0; y<h; ++y )
					{
						int p = xpos + x, q = ypos + y;
						// Cell indices wrap both ways so the finite table repeats endlessly; rows
						// are indexed by q1 and columns by p1.
						int p1 = p % field.starlitSkyTable_ [ 0 ].Length;
						if ( p1 < 0 ) p1 += field.starlitSkyTable_ [ 0 ].Length;

						int q1 = q % field.starlitSkyTable_.Length;
						if ( q1 < 0 ) q1 += field.starlitSkyTable_.Length;

						foreach ( int[] r in field.starlitSkyTable_ [q1] [p1] )
						{
							// Each star is r[0], r[1] inside its cell, and its frame is r[2]+r[3]
							// clamped to the last frame of resource 54.
							int xpos_ = rect[0] + p * 20 + r[0] + xx,
								ypos_ = rect[1] + q * 20 + r[1] + yy;
							
							int xt = rect[0], yt = rect[1];
							
							// 表示窓に入ってやしないか？
							if( xt >= xpos_ || xpos_ >= xt + rect[2] || yt >= ypos_ || ypos_ >= yt + rect[3])
								continue;
							
							int frame = ClampMax( r[ 2 ] + r[ 3 ], shooting - 1 );
							
							InsertGameObject ( 0, 8, 0, 
								-1800000, 
								54, frame, xpos_, ypos_
							);
						}
					}
				}
			}
		}
	
	
		/** 模様を描画する */
		public void InsertGameObjectFill( int[] viewport, int seb, int frame, int x, int y, int depth )
		{
			InsertGameObjectFill( viewport, seb, frame, x, y, depth, 0 );
		}
		
		/** 模様を描画する */
		public void InsertGameObjectFill( int[] viewport, int seb, int frame, int x, int y, int depth, int step )
		{
			// Copies are spaced by step, or by the frame's width when step is zero or less, and
			// placed relative to viewport[0].
			short[] r = resStage_.seb[seb].GetBoundingRect( frame );
			
			// 繰り返し周期が指定されていなかったら、画像の横幅
			if( step <= 0 ) step = r[2];
			
			// Wraps x to at or left of the viewport so the pattern seamlessly covers its left
			// edge.
			x %= step;
			if ( x > 0 ) x -= step;
			
			for ( ; x < viewport[2]; x += step )
			{
				int xx = viewport[0] + x;
				
				// 表示窓に入ってやしないか？
				if( !KairoMath.CheckHitRect(
					xx + r[0],
					y + r[1],
					(int)r[2],
					(int)r[3],
					viewport[0],
					viewport[1],
					viewport[2],
					viewport[3]))
					continue;

				InsertGameObject( 0, 8, 0, depth, seb, frame, xx, y );
			}
		}
		
		
		/** イベントを追加する。すでに存在していても重複して追加する。 */
		public void AddEffectEvent( Effect.Event evt )
		{
			effectEvents_.AddElement( evt );
		}
		
		/** イベントをすべて取り除く。 */
		public void ClearEffectEvents()
		{
			effectEvents_.RemoveAllElements();
		}
		
		/** <i>game.Fighter</i> と <i>id</i> から <i>Event</i> を探す。 */
		public Effect.Event SearchEffectEvents( Fighter fighter, int evtId )
		{
			// Linear scan matching the fighter by reference and the id; the first match wins, and
			// null means none.
			for( int i = 0; i < effectEvents_.Size(); ++i )
			{
				Effect.Event evt = (Effect.Event)effectEvents_.ElementAt(i);
				if( evt.fighter_ == fighter && evt.id_ == evtId )
				{
					return evt;
				}
			}
			return null;
		}
		
		/** <i>game.Effect</i> と <i>id</i> から <i>Event</i> を探す。 */
		public Effect.Event SearchEffectEvents( Effect effect, int evtId )
		{
			// Same scan as the fighter overload, but matching the effect reference.
			for( int i = 0; i < effectEvents_.Size(); ++i )
			{
				Effect.Event evt = (Effect.Event)effectEvents_.ElementAt(i);
				if( evt.effect_ == effect && evt.id_ == evtId )
				{
					return evt;
				}
			}
			return null;
		}
		
		/** <i>Event</i> を取り除く。 */
		public void RemoveEffectEvents( Effect.Event evt )
		{
			effectEvents_.RemoveElement( evt );
		}
		


		//----------------------------------------
		// メソッド(UI)
		//----------------------------------------

		/** 接続中のアイコンを表示する。
		 * @param	g	Graphics
		 * @param	x	アイコンのｘ座標
		 * @param	y	アイコンのｙ座標
		 */
		public void DrawConnecting( Graphics g, int x, int y )
		{
			DrawConnecting( g, x, y, false );
		}
		
		public void DrawConnecting( Graphics g, int x, int y, bool simple )
		{
			// Without the resource nothing draws and the animation counter does not advance.
			if( resConnect_ == null ) return;
			
			// Part 0 alternates frames every 12 calls, part 1 bobs a pixel every 6 calls and
			// cycles three frames every 2; part 2 is the only one drawn in simple mode.
			if( !simple ) resConnect_.DrawSeb(g, x, y, 0, ( connectFrame_/12 ) % 2 );
			resConnect_.DrawSeb(g, x, y + 11, 2 );
			if( !simple )	resConnect_.DrawSeb(g, x, y - 5 - ( connectFrame_/6 ) % 2, 1, (connectFrame_/2) % 3 );
			
			// The counter advances once per call, so animation speed follows how often this is
			// called.
			connectFrame_++;
		}
		
		//----------------------------------------
		// 便利メソッド
		//----------------------------------------
		
		/** 該当する機体を所有しているフィーターを検索する */
		public Fighter SearchFighter( Airplane airplane )
		{
			// The -1 default matches only fighters whose useType_ is -1, not any use type.
			return SearchFighter( airplane, -1 );
		}
		
		/** 該当する機体を所有しているフィーターを検索する */
		public Fighter SearchFighter( Airplane airplane, int useType )
		{
			int index = SearchFighterIndex( airplane, useType );
			if( index != -1 )
			{
				return (Fighter)fighters_.ElementAt( index );
			}
			return null;
		}
		
		
		/** 該当する機体を所有しているフィーターのインデックスを検索する */
		public int SearchFighterIndex( Airplane airplane )
		{
			return SearchFighterIndex( airplane, -1 );
		}
		
		/** 該当する機体を所有しているフィーターのインデックスを検索する */
		public int SearchFighterIndex( Airplane airplane, int useType )
		{
			// Both the airplane reference and useType_ must match; -1 means no such fighter.
			for( int i = 0; i < fighters_.Size(); ++i )
			{
				Fighter fighter = (Fighter)fighters_.ElementAt( i );
				if ( fighter.airplane_ == airplane
				  && fighter.useType_  == useType )
				{
					return i;
				}
			}
			return -1;
		}
		
		
		
		/** IDから <i>game.Airplane</i> を検索する */
		public Airplane SearchAirplane( int id )
		{
			// Scans from the end, so with duplicate ids the most recently added airplane is
			// returned.
			for( int i = airplanes_.Size() - 1; i >= 0; --i )
			{
				Airplane a = (Airplane)airplanes_.ElementAt( i );
				if( a.id_ == id )
				{
					return a;
				}
			}
			return null;
		}
		
		/** ウインドウを描画する。
		 * @param	g	Graphics
		 * @param	x	ウィンドウのｘ座標
		 * @param	y	ウィンドウのｙ座標
		 * @param	width	ウィンドウの幅
		 * @param	height	ウィンドウの高さ
		 */
		public void DrawScreenFrame( Graphics g, int x, int y, int width, int height )
		{
			// 4つの角
			resField_.DrawSeb( g, x, y, 2, 0 );
			// Corners are 5 by 5 and use frames 0 to 3 of the frame resource; the edges fill the
			// space between them.
			resField_.DrawSeb( g, x + width - 5, y, 2, 1 );
			resField_.DrawSeb( g, x, y + height - 5, 2, 2 );
			resField_.DrawSeb( g, x + width - 5, y + height - 5, 2, 3 );
			
			// 4辺
			DrawSebRepeat( g, resField_, x + 5, y, 2, 4, width  - 10, -1 );
			// -1 is passed for the dimension an edge does not repeat along; frames 4 to 7 are top,
			// right, bottom and left.
			DrawSebRepeat( g, resField_, x, y + 5, 2, 7, -1, height - 10 );
			DrawSebRepeat( g, resField_, x + 5, y + height - 5, 2, 6, width  - 10, -1 );
			DrawSebRepeat( g, resField_, x + width  - 5, y + 5, 2, 5, -1, height - 10 );
		}
		
		

		public bool UpdateQuest()
		{
			return UpdateQuest( true );
		}
		
		/** クエスト関連の更新
		 * @param	invest	クエストをしていない時に、クエスト一覧を取得することで報酬を決定できる機能付属。
		 * @return	true	クエスト一覧を取得することにより報酬が決定した場合。
		 */
		public bool UpdateQuest( bool invest )
		{
			int questNum = 0;
			int randQuestNum = 0;
			
			// ここから存在確認
			if ( ! Check( FLAG_QUEST ) )
			{
				// Nothing is updated while the quest feature flag is off.
				return false;
			}

			long date = GetTimeMillis();
			
			// 既存のクエストを更新
			for ( int i = questList_.Size() - 1; i >= 0; --i )
			{
				Quest q = (Quest)questList_.ElementAt( i );
				// Iterates backwards because entries are removed while scanning; a posted quest
				// whose time has run out is dropped.
				if ( q.state_ == 0 && q.GetPostedRemainingTime() == 0 )
				{
					questList_.RemoveElementAt( i );
					
					// 取り残しを再投稿する
					QuestData qd = q.data_;
					if ( ! qd.IsRandomQuest () )
					{
						if ( qd.postRe_.Length == 0 )
						{
							// 再投稿しない場合は仕事の掲示をやめる
							qd.ChangeState( 1 );
						}
						else
						{
							// 始めのほうの変数初期化下支度
							qd.rePostBeginTime_ = q.postTimeBegin_ + q.postTimeLength_;
							// A repost waits a random time from postRe_, counted from the end of
							// the old posting, in state 4.
							qd.rePostTimeLength_ = GetRandomTime( qd.postRe_ );
							qd.ChangeState( 4 );
	
							// Catches up over every window missed since then. Example: begin 0,
							// wait 10, now 25, nextTime 20: 25 ≥ 10, so pdStartTime 10, and 25-10
							// < 20 posts a quest from 10 lasting nextTime plus three minutes.
							while ( true )
							{
								// て、検査にかからないうちはループするんかよ
								if ( ( date - qd.rePostBeginTime_ ) < qd.rePostTimeLength_ )
								{
									break;
								}
								qd.ChangeState( 1 );
								
								// 時刻またいきまして…
								long pdStartTime	= qd.rePostBeginTime_ + qd.rePostTimeLength_;
								long nextTime		= GetRandomTime( qd.postHour_ );
								

								
								if( nextTime > ( date - pdStartTime ) )
								{
									q = MakeQuest( qd, pdStartTime, true );
									q.postTimeLength_ = nextTime + 180000;
									break;
								}

								// Otherwise the window also passed, so the next wait starts after
								// it and the loop checks again.
								qd.rePostBeginTime_ += qd.rePostTimeLength_ + nextTime;
								qd.rePostTimeLength_ = GetRandomTime( qd.postRe_ );
								qd.ChangeState( 4 );
								
							}

						}
					}
				}
				else if ( q.data_.Check( 4 ) )
				{
					questList_.RemoveElementAt( i );
				}
				else
				{
					// These counts of live quests feed the random-quest rate below.
					if( q.IsRandomQuest() )
						randQuestNum++;
					else
						questNum++;
				}
			}
			
			// ここからDBﾘｿｰｽの状態検査

			for ( int i = 0; i < questData_.Length; ++i )
			{
				QuestData qd = questData_ [ i ];
				
				
				if( qd == null ) continue;
				if( qd.IsRandomQuest() ) continue;
				
				// Data still waiting to repost, such as after the app was closed, is caught up
				// with the same window logic as above.
				if ( qd.state_ == 4 )
				{
					while ( true )
					{
						// よく解らないけどifから出られなくてループで回ったら出られる？
						if ( ( date - qd.rePostBeginTime_ ) < qd.rePostTimeLength_ )
						{
							break;
						}
						
						qd.ChangeState( 1 );


						// ﾗﾝﾀﾞﾑｸｴｽﾄの場合はもう投稿中に戻ってこない
						if( qd.postRandom_ ) break;
						
						

						// 時刻またいきまして…
						long pdStartTime	= qd.rePostBeginTime_ + qd.rePostTimeLength_;
						long nextTime		= GetRandomTime( qd.postHour_ );
						
						if( ( date - pdStartTime ) < nextTime )
						{
							Quest q = MakeQuest( qd, pdStartTime, true );
							q.postTimeLength_ = nextTime + 180000;	// 3minutes
							break;
						}
						
						qd.rePostBeginTime_ = pdStartTime + nextTime;
						qd.rePostTimeLength_ = GetRandomTime( qd.postRe_ );
						qd.ChangeState( 4 );
						
					}
				}
				else if ( qd.state_ == 1 )
				{
					// 発生待ちで一個もデータないならﾗﾝﾀﾞﾑｸｴ以外どれか発生される
					if( !qd.postRandom_ ) MakeQuest( qd, true ); 
				}
			}
			
			if(Check( FLAG_QUEST_RANDOM ))
			{
				// [daily ﾗﾝﾀﾞﾑｸｴｽﾄ生成]
				int[] hours = RANDOM_QUEST_HOURS;

				
				bool isMade = false;
				
				// 現在時刻
				long now = date;
				
				// 明日を超えないようにす
				long lastUpdateDate = ClampMin( save_.lngs[ 5 ], now - 230400000L /* 1000 * 60 * 60 * 64 */ );
				
				// 更新時刻の１分前以上変化していたら動くようにする
				if(lastUpdateDate + 60000 <= now )
				{
					// あれこれする　今日の0:0:0<-これの時刻を求める
					JTimeZone tz = JTimeZone.GetTimeZone( sysSave_.strs[ 9 ] );
					JCalendar cal = JCalendar.GetInstance( tz );
					cal.SetTime( new JDate( lastUpdateDate ) );
					cal.Set( JCalendar.HOUR_OF_DAY, 0 );
					cal.Set( JCalendar.MINUTE, 0 );
					cal.Set( JCalendar.MILLISECOND, 0 );
					cal.Set( JCalendar.SECOND, 0 );
					JDate tomorrow = cal.GetTime();
					long today_start = tomorrow.GetTime();
					
					while ( true )
					{
						for( int i=0; i<hours.Length; ++i )
						{
							// Each configured hour of each day from that midnight is checked; only
							// those in [lastUpdateDate, now) act.
							long segment = today_start + hours[i]*60*60*1000;	// 一コマの時刻
							
							if( lastUpdateDate <= segment && segment < now )
							{
								
								// [24H以内無補正]クエスト 生成
								if( ! isMade )
								{
									Vector vAutoQuestData = new Vector();
									
									for ( int j = 0; j < questData_.Length; ++j )
									{
										QuestData qd = questData_[j];
										if ( qd == null ) continue;
										if( qd.IsRandomQuest() ) continue;
										
										if ( qd.state_ == 1 && qd.postRandom_ )
										{
											vAutoQuestData.AddElement( qd );
										}
									}
									
									// 項目があるのならば、ランダムにクエストを作る
									if( vAutoQuestData.Size() > 0 )
									{
										QuestData qd = (QuestData)vAutoQuestData.ElementAt( Util.Random( vAutoQuestData.Size() ) );
										MakeQuest( qd, true );
									}
									
									isMade = true;
								}
								
								
								// [now以内高補正]ﾗﾝﾀﾞﾑｸｴｽﾄ
								int rate = 100;
								// With random quests present, the chance is eased from 100 toward
								// 50 as the total count grows past 3.
								if( randQuestNum >= 1 ) rate = Graph.Easing( 100, 50, 3, questNum + randQuestNum - 3, 0 );
								
								if ( Util.Random( 100 ) < rate )
								{
									// Start time is the segment plus a random 0 to 59 minutes,
									// never later than now.
									AddRandomQuest( ClampMax( segment + Util.Random( 60 ) * 60 * 1000, now ) );
									randQuestNum ++;
								}
								
								// A second roll follows at half chance while fewer than 4 random
								// quests exist; at 4 or more the count resets and the roll keeps
								// full chance.
								if ( randQuestNum < 4 )
								{
									rate /= 2;
								}
								else
								{
									randQuestNum = 0;
								}
								
								if ( Util.Random( 100 ) < rate )
								{
									AddRandomQuest( ClampMax( segment + Util.Random( 60 ) * 60 * 1000, now ) );
									randQuestNum ++;
								}
							}
						}
						
						today_start += 86400000;
						
						if( now < today_start ) break;
						
						
					}// while( true )
					
					// Storing now keeps the same segments from being handled again on the next
					// call.
					save_.lngs[ 5 ] = now;
				}
				

			}// ﾗﾝﾀﾞﾑｸｴｽﾄ生成
			
			// 投稿したクエストの一定時間経過で始動する部分
			if( invest )
			{
				// Only the first investment found that has run its full time completes, and the
				// method returns true at once; others wait for later calls.
				for ( int i = questList_.Size() - 1; i >= 0; --i )
				{
					Quest q = (Quest)questList_.ElementAt( i );
					if ( q.state_ == 2 )
					{
						long time = date - q.investStartTime_;
						if ( time >= q.GetInvestTimeLength() )
						{
							CompleteQuest( q, true );
							
							return true;
						}
					}
				}
			}
			
			return false;
		}
		
		/** ランダムクエストを追加する */
		public void AddRandomQuest()
		{
			AddRandomQuest( GetTimeMillis() );
		}
		
		/** ランダムクエストを指定時刻で追加する */
		public void AddRandomQuest( long date )
		{
			// Two weights, slot 0 for random quests and slot 1 for kill types 1 and 2, both
			// starting at 100.
			int[] randMostProbable = new int[ 2 ];
			Util.ArrayInit( randMostProbable, 100 );

			int[] number = new int[ 5 ];
			for ( int i = 0; i < questList_.Size(); ++i )
			{
				Quest q = (Quest)questList_.ElementAt( i );
				if ( q.questType_ == 0 )// ランダム
				{
					// Each listed random quest quarters slot 0 and each type 1 or 2 quest halves
					// slot 1. Example: two random quests give 100/4/4 = 6.
					randMostProbable [ 0 ] /= 4;
				}
				else if ( q.questType_ == 1 || q.questType_ == 2 )
				{
					randMostProbable [ 1 ] /= 2;
				}
				
				number[ q.questType_ ]++;
			}

			
			// Only types 1 and 2 get a weight, 100 halved once per quest of that type already
			// listed; all others stay 0.
			int[] type = new int[ 5 ];
			for ( int i = 0; i < number.Length; ++i )
			{
				switch( i )
				{
				case 1:
				case 2:
					type[i] = 100;
					for ( int j = 0; j < number[ i ]; ++j )
					{
						type[ i ] /= 2;
					}
					break;
				}
			}
			
			// Up to five attempts; the loop ends at the first quest made, or returns early when no
			// data fits.
			for ( int i = 0; i < 5; ++i )
			{
				int qt = Util.RandomChoice( randMostProbable );
				
				// 作るつもりのクエストがいらない子になっちゃう場合条件
				int t = -1;
				if ( qt == 0 )
				{
					t = 0;
				}
				else
				{
					t = Util.RandomChoice( type );
				}
				
				QuestData qd = null;
				Quest q = null;
				
				

				if( t == 1 || t == 2 )
				{
					// 撃墜は特殊処理
					q = MakeRandomQuest( t );
					if ( q == null ) continue;

					AreaData area = q.GetField();
					
					// 条件に合う項目洗い出す
					Vector v = new Vector();
					for ( int j = 0; j < questData_.Length; ++j )
					{
						QuestData qd_ = questData_[ j ];
						if ( qd_ == null ) continue;

						// ロケーションクエストなら
						if ( qd_.IsRandomQuest() && qd_.questType_ == t )
						{
							if ( qd_.randomLand_ == -1 || qd_.randomLand_ == area.baseLandform_ )
							{
								v.AddElement( qd_ );
							}
						}
					}
					
					// No data fits: the method returns without trying the other attempts.
					if ( v.Size() == 0 )
					{
					// 条件に合う候補なし
						return;
					}

					// ランダムに項目を決定する
					qd = (QuestData)v.ElementAt( Util.Random( v.Size() ) );
				}
				else
				{
				
					// 候補を探す
					Vector v = new Vector();
					for ( int j = 0; j < questData_.Length; ++j )
					{
						QuestData qd_ = questData_[ j ];
						if ( qd_ == null ) continue;
	
						if ( qd_.IsRandomQuest() && qd_.questType_ == t )
						{
							v.AddElement( qd_ );
						}
					}
					
					if ( v.Size() == 0 )
					{
					// 候補なし
					// ﾗﾝﾀﾞﾑｸｴｽﾄ探してるのにﾗﾝﾀﾞﾑが見当たらない　ひでぇ
						return;
					}//ﾗﾝﾀﾞﾑｸｴｽﾄ候補が見当たりません　ﾌﾞﾁｺﾛ✩

					// ランダムに項目を決定する
					qd = (QuestData)v.ElementAt( Util.Random( v.Size() ) );
					
					
					q = MakeRandomQuest( t );
				}
				
				if(q == null ) continue;
				
				
				// The generated quest is passed to MakeQuest with the chosen data; a null result
				// lets the next attempt run.
				Quest q_ = MakeQuest( qd, date, true, q );
				
				if ( q_ != null )
				{
					if ( q_.questType_ == 1 || q_.questType_ == 2 )
					{
						// Kill quests earn rank points at 150% for type 1 and 200% for type 2 of
						// the level's prize points. Example: 40 points gives 60 or 80.
						int point = StageData.GetPrizeClearPoint( q_.level_ );
						if ( point > 0 )
						{
							if ( qd.questType_ == 1 )
							{
								q_.rankPoint_ = point * 150 / 100;
							}
							if ( qd.questType_ == 2 )
							{
								q_.rankPoint_ = point * 200 / 100;
							}
						}

					}
				}
				
				if ( Config.DEBUG && q_ != null )
				{
					Log.Info("ﾗﾝﾀﾞﾑｸｴｽﾄ[ " + q_.GetName() + " ]");
				}
				
				if ( q_ != null ) break;
			}
		}

	}
}
