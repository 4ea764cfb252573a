using UnityEngine;

public class WDPack : LWorld.LWorldDef {
    ///Define the world's static data.
    public override void InitWorld ( ) {
        MakeRoom( "pack", ( ) => {
            //The pack has only one node.
            MakeNode( "origin" );
        } );
    }

    ///Define what happens when the player uses an action.
    public override void Logic ( ) {
        Room( "pack", ( ) => {
            ActExitSubRoom( "close" );
            world.MoveRoom( room, world.player.room );
        } );

        Room( world.player.room.name, ( ) => {
            if ( !room.GetParentRoom( ) ) {
                ActTravel( "open_pack",
                    "pack",
                    true,
                    true );
            }
        } );
    }

    ///Define what nodes say about their surroundings.
    public override void Writing ( ) {
        Room( "pack", ( ) => {
            Node( "origin" );
            Desc( "Your pack." );
        } );
    }

    ///Define how the player should hear certain actions.
    public override void Audio ( ) {
        Room( world.player.room.name, ( ) => {
            SFXAct( "open_pack",
                "cloth9",
                LTransition.Travel( .15f, .25f ) );
        } );
        Room( "pack", ( ) => {
            SFXModifyAmbients( .25f );
            SFXAct( "close",
                "cloth10",
                LTransition.Travel(end_s: .1f) );
        } );
    }
}
