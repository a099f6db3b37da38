/*
 * Handles a click on a star's icon by selecting a group at that star, chosen by type. The group
 * can be its planets, another player's units, planets with free module slots, the local player's
 * units, or its modules of one category. Holding shift adds to the current selection, and a
 * right-click does nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class StarIcon : MonoBehaviour {
	public GameController game;
	public int starNumber;
	public int type;

public void ClickIcon(){
	if(Input.GetMouseButtonDown(1)){return;}

	if(!Input.GetKey(KeyCode.LeftShift) && !Input.GetKey(KeyCode.RightShift)){
		game.ClearUnitSelection();
	}

		int player = game.stars[starNumber].player;
		game.PreventSelection();
		if(type == 0){
			for(int p=0;p<game.planetCount;p++){
				if(game.planets[p].starNumber == starNumber && game.planets[p].destroyed == false){
					game.AddUnitToSelectionB(2, p, player);
    	    	}
    	  	}
		}else if(type == 1){
			// Scans players from the highest down, skipping player 1. Setting p to 0 ends the loop
			// after the first player with units here.
			for(int p=game.players;p>=0;p--){
				if(p != 1){
					int c = 0;
					foreach(int i in game.starPlayerUnits[starNumber,p]){
						if(game.playerUnits[p,i].unitType > 0){
							game.AddUnitToSelectionB(4, i, p);
							c++;
						}
					}
					if(c > 0){p=0;}
				}
			}
		}else if(type == 5){
			for(int p=0;p<game.planetCount;p++){
				if(game.planets[p].starNumber == starNumber && game.planets[p].moduleCount < game.planets[p].modules){
					game.AddUnitToSelectionB(2, p, player);
				}
			}
		}else if(type == 6){
			foreach(int i in game.starPlayerUnits[starNumber,1]){
				if(game.playerUnits[1,i].unitType > 0){
					game.AddUnitToSelectionB(4, i, 1);
				}
			}
		}else{
			for(int p=0;p<game.planetCount;p++){
				if(game.planets[p].starNumber == starNumber){
					// Each planet owns 15 consecutive module slots starting at p*15.
					for(int m=p*15;m<(p+1)*15;m++){
						if(game.moduleActive[m]){
							int mType = game.modules[m].moduleType;
							if((mType == 3 || mType == 8 || mType == 13) && type == 3){
								game.AddUnitToSelectionB(3, m, player);
							}
							if((mType == 5 || mType == 10 || mType == 15) && type == 2){
								game.AddUnitToSelectionB(3, m, player);
							}
							if((mType == 1 || mType == 2 || mType == 4 || mType == 6 || mType == 7 || mType == 9 || mType == 11 || mType == 12 || mType == 14) && type == 4){
								game.AddUnitToSelectionB(3, m, player);
							}
						}
					}
				}
			}
		}
}

}
