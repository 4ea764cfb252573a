/*
 * Builds the shared behaviour for nodes tagged "item" and "door". An item offers "take" when the
 * player is not holding it and "drop" when they are. A door's lock flag and what the player holds
 * decide which door action is offered, and "open" travels to the door's "door_dest". Audio gives
 * the origin node a tap sound and gives item take and drop their own sounds.
 */
using UnityEngine;

public class WDCommon : LWorld.LWorldDef {
    public override void InitWorld ( ) {

    }

    public override void Logic ( ) {
        TaggedNodes( "item", ( ) => {

            ActGrab( "take",
                node != world.player.held,
                ( LNode n ) => {
                    world.player.Take( n );
                } );

            ActGrab( "drop",
                node == world.player.held,
                ( LNode n ) => {
                    world.player.Drop( );
                } );

        } );

        TaggedNodes( "door", ( ) => {
            //Actions:
            bool locked_n = node.GetTag( "locked" );
            bool has_key_n = world.player.IsHolding( node.GetTagStr( "door_key" ) );
            bool sel_key = world.player.held && world.player.held.GetTag( "key" );

            // A locked door shows exactly one action: "locked" when nothing key-tagged is held,
            // "wrong_key" when a key-tagged node that is not its "door_key" is held, and "unlock"
            // when that key is held.
            Act( "locked",
                locked_n && !has_key_n && !sel_key,
                false,
                null );

            Act( "wrong_key",
                locked_n && !has_key_n && sel_key,
                false,
                null );

            Act( "unlock",
                locked_n && has_key_n,
                false,
                ( LNode n ) => { n.state["locked"] = false; } );

            // "open" is offered only while the door's "locked" tag is false.
            ActTravel( "open",
                node.string_state["door_dest"],
                !locked_n );
        } );
    }

    public override void Writing ( ) {

    }

    public override void Audio ( ) {
        Nodes( "origin", ( ) => {
            SFX( "tap_glass" );
        } );
        TaggedNodes( "item", ( ) => {

            SFXAct( "take", "Menu_Select_00" );
            SFXAct( "drop", "land" );

        } );
    }
}
