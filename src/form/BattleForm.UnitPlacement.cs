/*
 * Handles battle-screen key input, lays out the units of each viewport, queues one viewport's
 * scene objects, and draws each frame. Key opens a status sub-form or a withdrawal dialog.
 * ResetUnitPosition reorders a viewport's unit vector by slot and on-screen size, then positions
 * every fighter that is not type 3. MakeZObjects draws a view's background, then its fighters,
 * balloons, vapour, effects and bullets. Draw shows a mosaic transition while state_ is 0 and
 * otherwise calls _draw, then advances silhouette and shake counters and overlays a fade.
 */
#define KAIRO_WINDOWS_PLAYER
#define KAIRO_WINDOWS_GL
#define KAIRO_DEBUG_WINFORM
using System;
using kairo.unity.graph;
using kairo.unity;
using kairo.unity.ui;
using kairo.unity.form;
using main;

using game;
using game.field;
using java.lang;
using java.util;

using kairo.unity.util;
using kairo.common.cfg;

namespace form
{
/**
 * 戦闘画面
 */
public partial class BattleForm : MyFormBase {

	public bool Key(){
		long t=JSystem.CurrentTimeMillis();
		// The clamp keeps the gap between calls within 0..1000 ms, so a long pause or a backward
		// clock cannot give a larger or negative value.
		diffKeyTime_=AppData.Clamp(t-lastKeyTime_,0,1000);
		lastKeyTime_=t;
		
		if(noticeText_!=null){
			// The notice can be skipped only from frame 5 onward. Jumping to 20 ends that
			// window.
			if(5<=noticeFrame_ && noticeFrame_<20){
				if(canvas_.CheckKeyPulse(1<<20)){
					noticeFrame_=20;
				}
			}
		}
		
		
		if(apdat_.IsPushSoftLabel(37)){
			SubForm f=new SubForm(SubForm.TYPE_FIGHTER_STATUS); f.unit_=activeUnit_;
			return Push(f);
		}

		if(apdat_.IsPushSoftLabel(29)){
			card_=null;
			// Counts the group 0 units other than the active one that are at the front and are not
			// companions.
			int partners=0;
			for(int i=0; i<groups_[0].units_.Length; ++i){
				FieldUnit u=groups_[0].units_[i];
				if(u==null || u==activeUnit_ || !u.IsExistFront() || u.IsCompanion()){
					continue;
				}
				partners++;
			}
			// With no such partner, leaving ends the battle, so dialog 9 asks about abandoning it;
			// otherwise dialog 8 asks to withdraw only the active unit.
			if(partners==0){
				apdat_.ExecEvent(132, activeUnit_.GetNameP());
				if(field_.quest_!=null){
					dialog_=SubForm.MakeDialog(LT("依頼失敗になりますが、\nよろしいですか？"),LT("はい\tいいえ"));
				}else{
					dialog_=SubForm.MakeDialog(LT("戦闘から離脱し、\n探検を中止します"),LT("はい\tいいえ"));
				}
				dialog_.dialogId_=9;
				return Push(dialog_);
			}
			dialog_=SubForm.MakeDialog(LT("<co=60,100,200><0></co>を\n離脱させます",activeUnit_.GetNameP()),LT("はい\tいいえ"));
			dialog_.dialogId_=8;
			return Push(dialog_);
		}
		
		return true;
	}
	
	public void ResetUnitPosition(){

		for( int i=0; i<viewportList_.Length; ++i ){
			ResetUnitPosition(viewportList_[i]);
		}
	}
	
	public void ResetUnitPosition(Viewport view ){
        ResetUnitPosition(view.units_);
	}
	public void ResetUnitPosition(java.util.Vector units) {
		if(units.Size()==0) return;
		// The grid is 2x2, with m as column and v as row, so index_ must be 0..3. A later unit
		// with the same index_ replaces the earlier one, which is then dropped from the vector.
		FieldUnit[][] posunits=JTool.MakeArray<FieldUnit[][]>(2,2);
		bool bClause = true;
		for(int i=0; i<units.Size(); ++i) {
			FieldUnit u=(FieldUnit)units.ElementAt(i);
			int v=u.index_/2;
			int m=u.index_%2;
			posunits[m][v]=u;
			// bClause stays true only when every unit is type 3 or in defenseMode_ 2. It mirrors x
			// below.
			if(u!=null && u.type_!=3 && u.fighter_.defenseMode_!=2) {
				bClause = false;
			}
		}
		units.RemoveAllElements();
		// Column 1 is rebuilt before column 0. Indices 0,1,2,3 become the order 1,3,0,2.
		for(int i=posunits.Length-1; i>=0;--i) {
			for(int j=0; j<posunits[i].Length; ++j) {
				if(posunits[i][j]!=null) 
					units.AddElement(posunits[i][j]);
			}
		}
		int[] usz=new int[units.Size()];
		for(int i=0; i<units.Size(); ++i) {
			FieldUnit u=(FieldUnit)units.ElementAt(i);
			int[] pm=u.fighter_.GetRenderRect(100);
			usz[i]=pm[2]*pm[3];
		}
		// This bubble pass moves smaller units forward only when the earlier area is more than 10%
		// plus 400 above the later one. For 3000 before 2000, the limit is 2000*110/100+400=2600,
		// so they swap. For 2500 before 2000, they stay.
		for(int k=0; k<usz.Length-1; ++k) {
			for(int m=usz.Length-1; m>k; --m) {
				if(usz[m-1]>usz[m]*110/100+400)
				{
					Util.ArrayChange(usz,(m-1),m);
					Util.ArrayChange(units,(m-1),m);
				}
			}
		}


		FieldUnit uu=(FieldUnit)units.FirstElement();
		// The first unit's area after sorting picks the layout for the whole vector.
		int bt=uu.area_;
		int nDir=-1;
		for(int i=0; i<units.Size(); ++i) {
			FieldUnit u=(FieldUnit)units.ElementAt(i);
			if(u.type_!=3) {
				// A dir_ of 0 leaves nDir at -1. The loop below then resolves it from the group
				// type.
				nDir = u.fighter_.dir_ == 0 ?-1:1;
				break;
			}
		}
		for(int i=0; i<units.Size(); ++i) {
			FieldUnit u=(FieldUnit)units.ElementAt(i);
			if(u.type_==3) {
				continue;
            }
			// While nDir is still -1, each placed unit sets it again: -1 for group type 0,
			// otherwise 1.
			if(nDir==-1) {
				nDir = 1;
				if( u.group_.type_ == 0 )
					nDir = -1;
			}
			Fighter f=u.fighter_;
			float x=0;
			float y=0;
			float z=0;
			if(bt==0 || bt==1) {
				if(units.Size()>=3) {
					y += -PLURALGROUNDCAMERA_ALTITUDE_OFFSET;
				}
				if(units.Size()>1) {
					// size is the unit count in this row: 2, or 1 for a last odd unit. With 3
					// units, i=0 gets x=-70, i=1 gets x=30, and i=2 gets x=0 and
					// y=-70.
					int size=AppData.ClampMax((units.Size()-i/2*2),2);
					int k=i%2;

					int m = (units.Size()+1)/2;
					int n = i/2;
					x = -20 + (-(size-1)/2f+k)*100 + n*20;
					y += -70*n;
	
					if(bClause) {
						x *= -1;
					}
				}
			}
			else if(bt==2) {
				// SKYVIEWUNIT_POS is indexed by unit position, so it needs a row for every unit.
				// Each unit steps down 80 in y.
				if(units.Size()>1 && bt==2) {
					if(bt==2){
						z += PLURALSKYCAMERA_ALTITUDE_OFFSET;
					}
					x += SKYVIEWUNIT_POS[i][0];
					y += -80*i;
					z += SKYVIEWUNIT_POS[i][1];
					if(bClause) {
						x *= -1;
					}
				}
			}
			// Area 2 units go 3000 deeper. In state 5 on landform 3, they move back by 140 for
			// three or more units and by 110 for two.
			if(u.area_==2) {
				z += 3000;
				if(state_==5) {
					z -= 10;
					if(field_.landform_==3) {
						if(units.Size()>2) {
							z-=140;
						}
						else if(units.Size()==2) {
							z-=110;
						}
					}
				}
			}
			else if(u.fighter_.IsFlying()) {
				z += 30;
			}

			int[] rc=f.GetRenderRect();
			// x is mirrored by nDir, then shifted so the render rect is centred. With rc[0]=10 and
			// rc[2]=60, x*nDir has 40 subtracted.
			f.SetPosition(x*nDir-rc[0]-rc[2]/2, y, z);
		}
	}

    public void MakeZObjects(Viewport view)  {
        MakeZObjects(view, false);
    }

    public void MakeZObjects(Viewport view, bool bgOnly) {
        bool nightMode = apdat_.CheckNightTime() && apdat_.IsTimeEffectEnable();
        bool hiQuality = (int)apdat_.save_.ints[8] == AppData.QUALITY_HIGH;

        // 背景描画
        int[] vr = view.GetViewRect();
        float[] c = view.GetCamera();
        // cx and cy form the screen origin: the view centre offset by the camera, with c[2] added
        // to y and c[1] subtracted.
        int cx = (int)(vr[0] + vr[2] / 2 - c[0]);
        int cy = (int)(vr[1] + vr[3] / 2 + c[2] - c[1]);
        apdat_.RenderZBackGround(view, apdat_.field_, loopCounter_);
        if (bgOnly)
        {
            return;
        }
        // キャラクター
        // 吹き出し
        // 霧
        // 攻撃エフェクト
        // バレットエフェクト
        // パーティクルエフェクト


        for (int i = 0; i < view.units_.Size(); ++i)
        {
            FieldUnit u = (FieldUnit)view.units_.ElementAt(i);
            if (u.type_ == 3)
                continue;
            u.fighter_.Render(cx, cy);
            if (u.fukidashiNo_ != -1 && u.fukidashiPosition_ == 0 && u.fighter_.IsVisible())
            {
                // The balloon's depth is the fighter's front depth plus 700.
                int baseY = u.fighter_.GetFrontDepth();
                baseY += 600;
                baseY += 100;

                int[] pos = u.fighter_.GetFukidashiPosition();

                bool perspective = view != null && view.perspective_;
                // In perspective views the balloon point is made camera-relative, projected, and
                // shifted back. The projected height goes into pos[2].
                if (perspective)
                {
                    pos[0] -= (int)view.camera_[0];
                    pos[1] -= (int)view.camera_[1];
                    pos[2] -= (int)view.camera_[2];
                    float[] p = apdat_.GetPerspectivePoint(pos[0], pos[2], pos[1],
                        0f, 0f, 0f);
                    pos[0] = (int)(p[0] + view.camera_[0]);
                    pos[2] = (int)(-p[1] + pos[1] - view.camera_[1] + view.camera_[2]);
                }

                // The balloon is queued as object type 4 at screen point cx+x, cy+y-z.
                apdat_.InsertGameObject(
                        0, //int grs,
                        0, //int pal,
                        -1, //int dir,
                        baseY,
                        4, //int type_,
                        u.fukidashiNo_,
                        cx + pos[0],
                        cy + pos[1] - pos[2],
                        0,//int fuki_x,
                        u.fukidashiTime_
                );
            }
        }
        apdat_.RenderVapour(view, cx, cy);

        apdat_.DrawEffect3D(view, cx, cy);

        apdat_.RenderEffectObjects(view, cx, cy);
        for (int i = 0; i < apdat_.bullets_.Size(); ++i)
        {
            Bullet b = (Bullet)apdat_.bullets_.ElementAt(i);
            // Only bullets that belong to this view are drawn.
            if (b.view_ == view)
                b.Render(cx, cy);
        }

    }

	public override void Draw(Graphics g){
		base.Draw(g);
		// errFunc_ and errLine_ mark the progress that the catch block logs. errFunc_ returns to
		// -1 only when Draw completes.
		errFunc_=2;
		errLine_=0;
		UpdateScreenSize();
		try{
			if(state_==0){
				Image img=apdat_.imgOffScreen_;
				if(battleFrame_>=8){
					img=imgBuffer_;
				}
				// The cell size eases from 3 to 60 over 16 frames. The loop bounds add size-1 so
				// that partial cells at the right and bottom edges are filled.
				int size=Util.Easing2(3,60,16,battleFrame_,0);
				for(int y=0; y<view_.GetGameHeight()+size-1; y+=size){
					for(int x=0; x<view_.GetGameWidth()+size-1; x+=size){
						// Each cell takes the colour of its centre pixel, clamped to the image.
						// The image switches from the off-screen image to imgBuffer_ at frame 8.
						int px=AppData.ClampMax(x+size/2,img.GetWidth()-1);
						int py=AppData.ClampMax(y+size/2,img.GetHeight()-1);
						int col=img.GetRGBPixel(px,py);
						g.SetColor(col);
						g.FillRect(x,y,size,size);
					}
				}
			}else{
				_draw(g);
			}
		}catch(System.Exception e){
			if(Config.PRINT){
				Log.Info("errLine="+errLine_,(System.Exception)null);
			}
			// Because the exception is rethrown, the counters and fade below are skipped for this
			// frame.
			throw;
		}
		for(int i=0; i<apdat_.fighters_.Size(); ++i){
			Fighter f=(Fighter)apdat_.fighters_.ElementAt(i);
			if(f.silhouette_){
				f.silhouetteFrame_++;
				if(f.silhouetteFrame_>=f.silhouetteLength_){
					f.silhouette_=false;
				}
			}
			if(f.shake_){
				float scale=1f;
				if(f.shakeScale_==0){
					scale=0.5f;
				}
				f.shakeFrame_++;
				// A shake lasts 10 frames, or 5 when shakeScale_ is 0.
				if(f.shakeFrame_>=10f*scale){
					f.shake_=false;
				}
			}
		}
		if(fadeType_!=-1){
			int alpha=0;
			if(fadeType_==1){
				// Fade type 1 darkens from alpha 0 to 255 over 20 frames, and other types lighten
				// back. Alpha 0 skips the overlay, and the render mode is reset after the fill.
				alpha=Graph.Easing(0,255,20,fadeFrame_,0);
			}else{
				alpha=Graph.Easing(255,0,20,fadeFrame_,0);
			}
			if(alpha!=0){
				g.SetRenderMode(1,alpha,255-alpha);
				g.SetColor(0,0,0);
				g.FillRect(0,0,view_.GetGameWidth(),view_.GetGameHeight());
				g.SetRenderMode(0,255,0);
			}
		}
		errFunc_=-1;
	}
	}
}
