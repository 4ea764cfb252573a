/*
 * Defines a small, sound-led world through six overrides of LWorld.LWorldDef. InitWorld builds the
 * rooms, nested sub-rooms, nodes and tags, and InitNode tags apple nodes. Logic attaches actions,
 * travel links and events, Writing attaches spoken text, Audio attaches sounds, and Update
 * forwards the player out of pass-through rooms. The passes talk through node state: Logic writes
 * flags such as visited, key_inserted, on, cleaning, half_cleaned, cleaned and active, and Writing
 * and Audio read them back as conditions. Names made in InitWorld are looked up later as
 * dot-separated paths like "tutorial2.control_panel.slot", so a rename has to be carried through
 * every pass.
 */
using UnityEngine;

public class WDTest1 : LWorld.LWorldDef {
/// <summary>
/// Each MakeRoom lambda holds that room's nodes. A MakeRoom nested inside another, as for chairs,
/// control_panel and cupboard, makes a sub-room that shares its name with a node, and that node's
/// act in Logic leads into it.
/// </summary>
public override void InitWorld() {
MakeRoom("start_screen", () => {
MakeNode("origin", true);
});
MakeRoom("blank_room", () => {
MakeNode("origin", true);
});
MakeRoom("tutorial", () => {
MakeNode("origin", true);
MakeNode("window", true);
MakeNode("door", true);
// The door and door_dest tags follow the door node. The destination string has to match a MakeRoom
// name such as tutorial2 exactly.
Tag( "door", true );
Tag( "door_dest", "tutorial2" );
MakeNode("chairs", true);
// The sleep act in Logic enters this sub-room with FindRoom("chairs", tutorial room), and Update
// exits it again.
MakeRoom("chairs", () => {
MakeNode("origin", true);
});
});
MakeRoom("tutorial2", () => {
MakeNode("origin", true);
MakeNode("portal", true);
Tag( "door", true );
Tag( "door_dest", "woods" );
MakeNode("control_panel", true);
MakeRoom("control_panel", () => {
// ActExitSubRoom gives this sub-room a close act, which Audio pairs with a swish sound. The
// cupboard sub-room uses the same call.
ActExitSubRoom( "close", true, true );
MakeNode("origin", true);
MakeNode("slot", true);
MakeNode("switch", true);
// This is the on flag that Logic's flip act inverts and that Audio reads to choose the flip sound.
Tag( "on" );
});
MakeNode("door", true);
Tag( "door", true );
Tag( "door_dest", "tutorial" );
});
MakeRoom("tutorial_in_portal", () => {
MakeNode("origin", true);
});
// pack is addressed with Room rather than MakeRoom. The tutorial_key placed here is the item that
// the control panel checks with IsHolding before it enables insert_key.
Room("pack", () => {
MakeNode("tutorial_key", true);
Tag( "item" );
});
MakeRoom("cabin", () => {
MakeNode("origin", true);
MakeNode("cupboard", true);
// Logic enables the cupboard's unlock act only while locked is set, and the act clears the flag.
Tag( "locked" );
MakeRoom("cupboard", () => {
ActExitSubRoom( "close", true, true );
MakeNode("origin", true);
MakeNode("jar", true);
Tag( "item" );
MakeNode("coin", true);
Tag( "item" );
MakeNode("pear", true);
Tag( "item" );
Tag( "edible" );
});
MakeNode("door", true);
// Travel links: the cabin door leads to woods and the ladder to torchlit_room, whose own ladder
// climbs back here. torchlit_room's door leads on to mysterious_room, which opens to woods.
ActTravel("open", "woods");
MakeNode("button", true);
MakeNode("ladder", true);
ActTravel("climb", "torchlit_room");
});
MakeRoom("torchlit_room", () => {
MakeNode("origin", true);
MakeNode("door", true);
ActTravel("open", "mysterious_room");
MakeNode("ladder", true);
ActTravel("climb", "cabin");
});
MakeRoom("mysterious_room", () => {
MakeNode("origin", true);
MakeNode("door", true);
ActTravel("open", "woods");
});
MakeRoom("woods", () => {
MakeNode("origin", true);
MakeNode("door", true);
Tag( "door", true );
Tag( "door_dest", "cabin" );
Tag( "locked" );
// door_key names cabin_key, the node created a few lines below. useless_key carries the same item
// and key tags but is not named here.
Tag( "door_key", "cabin_key" );
MakeNode("useless_key", true);
Tag( "item" );
Tag( "key" );
MakeNode("cabin_key", true);
Tag( "item" );
Tag( "key" );
});
}


public override void InitNode() {
// Only nodes passing CheckName("apple") are touched. They get item and edible, and edible is what
// TaggedNodes("edible") in Logic selects to give them consume. The cabin button's act is what
// creates these apples.
if( CheckName( "apple" ) ) {
Tag( "item" );
Tag( "edible" );
}
}

public override void Logic() {
// Applies to whatever room the player is in. While parent_node_stack is empty and the tutorial2
// portal has no visited flag, a nothing act is enabled there. The flag is set further down the
// first time the player is at the portal, which ends this.
Room( world.player.room.name, () => {

if( world.player.parent_node_stack.Count == 0 && !world.FindNode( "tutorial2.portal" ).GetTag("visited") ) {
Act("nothing", true, true);
}

});
Room("start_screen", () => {
Act("nothing");
Node("origin");
// A long press on start fades the display text, stores the next room and enters blank_room. Update
// then moves the player on from blank_room once audio is not transitioning.
ActGrab("start", true, (LNode n) => {

world.player.speaker.FadeDisplayText( 0.2f );
// This string_state key is the one Update reads back with GetTagStr("next_room"). If the two keys
// differ, the player stays in blank_room.
world.FindNode( "blank_room.origin" ).string_state["next_room"] = "tutorial";
world.player.EnterRoom( world.FindRoom( "blank_room" ) );

});
});
Room("tutorial", () => {
Node("window");
// visited is set before FireEvent, so discover_window fires on a single pass and later passes skip
// it. Audio keys its sound to the same event name.
if( world.player.IsAtNode( node ) && !CheckTag("visited") ) {
node.state["visited"] = true;
FireEvent( "discover_window", (LNode n) => {
});
}
Node("chairs");
// Each sleep advances portal cleaning by one step, and only while cleaning is set. Example: after
// the switch starts cleaning, the first sleep sets half_cleaned. The second sets cleaned and
// clears cleaning, which lets the next flip that leaves the switch on activate the portal.
Act("sleep", true, false, (LNode n) => {

var portal = world.FindNode( "tutorial2.portal" );
if( portal.GetTag("cleaning") ) {
if( !portal.GetTag("half_cleaned") ) {
portal.state["half_cleaned"] = true;
} else {
portal.state["cleaned"] = true;
portal.state["cleaning"] = false;
}
}

// The two-argument FindRoom picks the chairs room nested under tutorial. Update exits it once
// audio stops transitioning, so sleeping is a round trip back to tutorial.
world.player.EnterRoom( world.FindRoom( "chairs", world.FindRoom( "tutorial" ) ) );

});
if( world.player.IsAtNode( node ) && !CheckTag("visited") ) {
node.state["visited"] = true;
FireEvent( "discover_chairs", (LNode n) => {
});
}
});
Room("tutorial2", () => {
Node("portal");
// One of nothing and open is enabled on each pass, chosen by the portal's active flag.
Act("nothing", !CheckTag( "active" ), false );
Act("open", CheckTag( "active" ), false, (LNode n) => {
world.player.EnterRoom( world.FindRoom( "tutorial_in_portal" ) );
});
// Unlike window and chairs, this has no visited check. The flag is rewritten and on_visit_portal
// fires on every pass while the player is at the portal.
if( world.player.IsAtNode( node ) ) {
node.state["visited"] = true;
FireEvent( "on_visit_portal", (LNode n) => {
});
}
Node("control_panel");
ActTravel("open", "control_panel");
Room("control_panel", () => {
// Read once per pass before the slot's acts are declared. insert_key is enabled only while the
// player holds tutorial_key.
var slottedKey = world.player.IsHolding("tutorial_key");
Node("slot");
Act("nothing", true, false);
Act("insert_key", slottedKey, false, (LNode n) => {
// The flag goes on the slot node n, which the flip act reads back by the path
// tutorial2.control_panel.slot. The held cube is then removed from the world.
n.state["key_inserted"] = true;
world.RemoveNode( world.player.held );
});
CheckTag("key_inserted");
Node("switch");
// Flip inverts on and then drives the portal. With the key inserted and on true, an untouched
// portal starts cleaning and a cleaned, inactive portal activates. When on becomes false, an
// active portal is deactivated. Without the key, flip only toggles on.
Act("flip", true, false, (LNode n) => {
n.state["on"] = !n.GetTag("on");
var portal = world.FindNode( "tutorial2.portal" );
var key_inserted = world.FindNode( "tutorial2.control_panel.slot" ).GetTag("key_inserted");
if( n.state["on"] && key_inserted ) {
if( !portal.GetTag("cleaned") && !portal.GetTag("cleaning") ) {
// cleaning is set inside the FireEvent callback rather than before the call. Writing and Audio
// attach their text and sound to this same event name.
FireEvent( "tutorial_start_cleaning", (LNode a) => {
portal.state["cleaning"] = true;
}, false, true );
} else if( portal.GetTag("cleaned") && !portal.GetTag("active") ) {
FireEvent( "tutorial_activate_portal", (LNode g) => {
portal.state["active"] = true;
}, false, true );
}
} else if( !n.state["on"] && portal.GetTag("active") ) {
portal.state["active"] = false;
}
});
});
});
// The cupboard and button are addressed outside any Room block. The cupboard's open act leads into
// its sub-room.
Node("cupboard");
ActTravel("open", "cupboard");
Act("unlock", CheckTag("locked"), false, (LNode n) => {
n.state["locked"] = false;
});
Node("button");
Act("press", true, false, (LNode n) => {
// Each press runs MakeNodes("apple") inside the cupboard sub-room. The apples get their item and
// edible tags from InitNode.
Room("cupboard", () => {
MakeNodes("apple");
});
});
// Nodes tagged edible, such as the pear and apples, get consume, which removes that node from the
// world.
TaggedNodes("edible", () => {
Act("consume", true, false, (LNode n) => {
world.RemoveNode( n );
});
});
}


/// <summary>
/// Desc takes text, a condition, an LPresentType and a number. The conditions reuse the flags Logic
/// sets, so one node can carry several Desc calls and its state selects which of them hold.
/// </summary>
public override void Writing() {
Room("start_screen", () => {
Node("origin");
Desc("Don headphones. Close your eyes. Long tap to begin.", true, LPresentType.StartScreen, 1f );
Display("Don headphones\nClose your eyes\nLong tap to begin");
});
Room("blank_room", () => {
Node("origin");
Desc("", true, LPresentType.FirstTime, 0f );
});
Room("tutorial", () => {
Node("origin");
Desc("Welcome to Starship Tutoriallis. <break time=\"500ms\"/> Aboard this ship is a submersion portal that will take you to the game proper. But first, let's go over the basics. <break time=\"500ms\"/> When I'm not speaking, you'll be able to explore. Swipe left or right to look at nearby things. <break time=\"500ms\"/> Tap the screen to hear a description. <break time=\"500ms\"/> Swipe up to interact. <break time=\"500ms\"/> Go ahead and look around this small room of the starship, and when you're ready to continue, head through that door over there.", true, LPresentType.FirstTime, 1f );
Node("window");
Desc("A large round window to the depths of space bathes the room in starlight.", true, LPresentType.FirstTime, 1f );
Node("chairs");
Desc("A couple of colorful beach chairs lay before the window. They look comfy enough to sleep in.");
DescAct("sleep", "", true, LPresentType.FirstTime);
Node("door");
Desc("The door.");
});
Room("tutorial2", () => {
// The portal flags are read by full path at the top of the room block because the nested
// control_panel room below uses them too.
var portal_cleaning = CheckTag( "tutorial2.portal", "cleaning" );
var portal_half_cleaned = CheckTag( "tutorial2.portal", "half_cleaned" );
var portal_cleaned = CheckTag( "tutorial2.portal", "cleaned" );
Node("origin");
Desc("This is the portal room. A square jacuzzi is erected in the room's center, replete with steaming water. Condensation glimmers on an array of brass pipes that hang above, an upside-down organ. Against the far wall is a panel of strange controls and blinking lights.", true, LPresentType.FirstTime, 2f );
Node("portal");
// Unlike the flags above, this one is read after Node("portal") with the one-argument CheckTag.
var portal_active = CheckTag("active");
Desc("The portal. It's not yet activated, you can clearly see the bottom of the tub. You'll have to calibrate the portal for your target destination. For that you'll need the data cube in your pack. Swipe down to open your pack.", true, LPresentType.FirstTime, 0f );
Desc("The submersion portal is covered in a thick layer of soap suds.", portal_cleaning, LPresentType.Never, 0f );
Desc("The portal. It's not yet activated, you can clearly see the bottom of the tub. You'll have to calibrate the portal for your target destination.", portal_cleaned, LPresentType.Never, 0f );
Desc("Looking into the jacuzzi is like looking up from underwater, you can just make out the sun on the other side.", portal_active, LPresentType.FirstTime, 0f );
Node("control_panel");
Desc("The control panel. Swipe up to take a closer look. You'll find that you can swipe up to open cupboards and chests as well.", true);
Room("control_panel", () => {
Node("origin");
Desc( "Swipe left or right to look about the control panel, and swipe down when you're done.", true);
Desc( "The console reads: Cleaning cycle. E-T-A, five rotations.", portal_cleaning, LPresentType.Never, 0f );
// Example: after the first sleep, cleaning and half_cleaned are both true, so this line and the
// five-rotations line above both have true conditions. After the second sleep cleaning is false,
// and only the cleaned line below applies.
Desc( "The console reads: Cleaning cycle. E-T-A, one and a half rotations.", portal_half_cleaned, LPresentType.FirstTime, 0f );
Desc( "No more messages, it seems the cleaning cycle has ended.", portal_cleaned, LPresentType.FirstTime, 0f );
Node("slot");
// key_inserted splits the slot text: the empty-slot line while it is false, the glowing line once
// insert_key has run.
bool key_inserted = CheckTag("key_inserted");
Desc("A square slot, it looks like something could be inserted into it.", !key_inserted, LPresentType.FirstTime, 0f );
Desc("The cube glows in its slot.", key_inserted, LPresentType.Never, 0f );
DescAct("insert_key", "The cube slides easily into the slot, and begins to eminate a soft blue light.");
Node("switch");
CheckTag("on");
Desc("A small switch. You could try flipping it.");
});
Node("door");
Desc("The door.", true);
// These event names must match the FireEvent calls in Logic's flip act and the SFXEvent calls in
// Audio.
DescEvent("tutorial_start_cleaning", "A message blinks to life on the console: Cleaning cycle. E-T-A, five rotations.", true, LPresentType.Always);
DescEvent("tutorial_activate_portal", "The room lights dim, and refracted light spills from the jacuzzi, dancing on the walls.", true, LPresentType.Always);
});
// Addressed outside a Room block; in InitWorld this node sits in pack.
Node("tutorial_key");
Desc("A small glass cube. You can pick up or drop items like this by long tapping the screen.");
DescAct("take", "You've got the data cube, now swipe up to close your pack. There are some other interesting things in this room.", true, LPresentType.FirstTime);
Room("pack", () => {
Node("origin");
Desc( "You can swipe left or right to look at things in your pack.", true, LPresentType.FirstTime, 0f );
});
Room("cabin", () => {
Node("origin");
Desc( "The cabin, it is a room. There is some stuff in it. Why does it sound like a dungeon in here?", true, LPresentType.FirstTime, 7f );
Node("cupboard");
Desc( "The cupboard.", true, LPresentType.FirstTime, 0f );
DescAct( "unlock", "The lock clicks open.", true, LPresentType.FirstTime );
Room("cupboard", () => {
Node("origin");
Desc( "Inside the cupboard.", true, LPresentType.Never, 0f );
});
Node("button");
Desc( "The red button.", true, LPresentType.FirstTime, 0f );
Node("door");
Desc( "The door to the woods.", true, LPresentType.FirstTime, 0f );
Node("ladder");
Desc( "The ladder.", true, LPresentType.FirstTime, 0f );
});
Room("torchlit_room", () => {
Node("origin");
Desc( "A torchlit room", true, LPresentType.Never, 0f );
Node("door");
Desc( "A strange circular glass door.", true, LPresentType.FirstTime, 0f );
Node("ladder");
Desc( "The trapdoor.", true, LPresentType.FirstTime, 0f );
});
Room("mysterious_room", () => {
Node("origin");
Desc( "A mysterious room", true, LPresentType.Never, 0f );
Node("door");
Desc( "The door", true, LPresentType.Never, 0f );
});
Room("woods", () => {
Node("origin");
Desc("Thanks for giving the prototype a go! There's nothing much built beyond this point, though you're welcome to explore the random things in this test area. Thanks in advance for your valuable feedback!", true, LPresentType.FirstTime, 4f );
Node("door");
Desc( "The door to the cabin.", true, LPresentType.FirstTime, 0f );
DescAct( "unlock", "The key fits!", true, LPresentType.FirstTime );
DescAct( "locked", "It's locked.", true, LPresentType.FirstTime );
DescAct( "wrong_key", "This key doesn't fit.", true, LPresentType.FirstTime );
});
Node("jar");
Desc("A jar with stuff in.", true);
Node("coin");
Desc("A rusty coin.", true);
Node("useless_key");
Desc("A shiny key.", true);
Node("cabin_key");
Desc("A rusty silver key.", true);
Node("pear");
Desc("A delectable looking fruit.", true);
// Text for consume on every edible node. Apples get a second consume line from the Nodes("apple")
// block below.
TaggedNodes("edible", () => {
DescAct("consume", "Nom nom nom.");
});
Nodes("apple", () => {
Desc("A juicy red apple.", true);
DescAct("consume", "Mmmmm, delicious.");
});

}


/// <summary>
/// Each SFX call takes a sound name, a set of numeric settings and a final condition. As in
/// Writing, the conditions come from node flags, so state decides which sounds apply.
/// </summary>
public override void Audio() {
Room("start_screen", () => {
SFXMusic("magic space", 1f, 0f, 0f, 0f, 0, 22000, 0f, 0f, true );
Node("origin");
SFXAct("start", "522699__sounduser01__magic-explosion", LTransition.Travel(0, 4, LEaseType.EaseIn, 2), 1f, 0, 0, 0, 0, 22000.0000f, 0f, 0f, true);
});
Room("tutorial", () => {
//ambience
SFXAmbient("270594__sounduser02__spaceship-rumble-bg2", 0.50f, 0f, 0f, 0f, 0f, 22000f, 0f, 0f, true );
Node("window");
SFXAmbient("270594__sounduser02__spaceship-rumble-bg2", 0.4f, 0.6f, 0f, 0f, 0, 22000, 0f, 0f, true );
SFX( "340511__sounduser03__window-tap-single", 0.25f, 0f, 0f, 0f, 0, 22000, 0f, 0f, true );
SFXEvent( "discover_window", "386471__sounduser04__lostinspace", null, 0.05f, 0f, 0f, 0f, 0, 22000, 0f, 0f, true );
Node("chairs");
SFX("429727__sounduser05__old-door", 1f, 0f, 0f, 0f, 0, 22000, 0f, 0f, true );
SFXEvent( "discover_chairs", "75195__sounduser06__seagull-trill-and-whine", null, 1f, 0f, 0f, 0f, 0, 22000, 0f, 0.50f, true );
SFXAct("sleep", "sleep1", LTransition.Travel(1.75f, 4.75f, LEaseType.EaseIn,2), 1f, 0, 0, 0, 0, 22000f, 0f, 0f, true);
Room("chairs", () => {
SFXModifyAmbients(0f, 22000);
});
Node("door");
SFX("556699__sounduser07__elevator_open",0.8f, 0f, 0f, 0f, 0, 22000, 0f, 0f, true);
SFXAct("open", "556699__sounduser07__elevator_close", LTransition.Travel(0.28f, 0.38f, LEaseType.Linear, 2), 1f, 0f, 0f, 0f, 0, 22000, 1.0f, 0f, true);
});
Room("tutorial2", () => {
// The flags are read from fixed paths once at the top, so every node and the nested control_panel
// room below test the same values.
var switch_on = CheckTag( "tutorial2.control_panel.switch", "on" );
var portal_cleaning = CheckTag( "tutorial2.portal", "cleaning" );
var portal_active = CheckTag( "tutorial2.portal", "active" );
// hot_tub_on and controls_on use the same expression: true only while the switch is on and the
// portal is neither cleaning nor active. Example: with the switch on and cleaning started, both
// are false and portal_cleaning is true, so the cleaning loop takes the place of the hot-tub loop
// and the control-room hum.
var hot_tub_on = switch_on && !portal_cleaning && !portal_active;
var controls_on = switch_on && !portal_cleaning && !portal_active;
//ambience
SFXAmbient("270594__sounduser02__spaceship-rumble-bg2", 0.1f, 0f, 0f, 0f, 0, 22000, 0f, 0f, true );
SFXAmbient("136692__sounduser08__water-drip-loop-mono",0.4f, 0.5f, 0f, 0f, 0, 22000, 1, 0f, true );
// Each state's loops appear at room level and again under portal, control_panel and door with
// different numbers. Every copy shares its state's condition, so one flag change flips all of
// them.
SFXAmbient("339514__sounduser09__remix-hot-tub-loop", 0.05f, 0f, 1f, -45f, 0, 22000, 1, 0f, hot_tub_on );
SFXAmbient("448674__sounduser10__la-hot-tub-from-beginning-to-end-binaural_short", 0.1f, 0f, 1f, -45f, 0, 22000, 1, 0f, portal_cleaning );
SFXAmbient("212029__sounduser11__dreamy-ambience-01-diferencias-quercus-130525-08_loop", 0.05f, 0f, 1f, -45, 0, 22000, 1, 0f, portal_active);
SFXAmbient("524571__sounduser12__jacuzzi", 0.05f, 0f, 1f, -45f, 0, 22000, 1, 0f, portal_active);
SFXAmbient("211683__sounduser13__control-room", 0.1f, 0f, 1f, 80f, 0, 22000, 1, 0f, controls_on);
SFXReverb("stone_room" );
Node("portal");
SFXAmbient("339514__sounduser09__remix-hot-tub-loop", 0.2f, 0f, 0f, 0f, 0, 22000, 1, 0f, hot_tub_on );
SFXAmbient("448674__sounduser10__la-hot-tub-from-beginning-to-end-binaural_short", 0.4f, 0f, 0f, 0f, 0, 22000, 1, 0f, portal_cleaning );
SFXAmbient("212029__sounduser11__dreamy-ambience-01-diferencias-quercus-130525-08_loop", 0.2f, 0f, 0f, 0f, 0, 22000, 1, 0f, portal_active);
SFXAmbient("524571__sounduser12__jacuzzi", 0.2f, 0f, 0f, 0f, 0, 22000, 1, 0f, portal_active );	
SFXAmbient("211683__sounduser13__control-room", 0.05f, 0f, 1f, 20f, 0, 22000, 0, 0f, controls_on);
SFX("99868__sounduser14__01703-sounds-from-sewering_1", 1f, 0f, 0f, 0f, 0, 22000, 0f, 0f, true );
SFXAct("open", "dive", LTransition.Travel(0.2f, 0.4f), 1f, 0f, 0f, 0f, 0, 22000, 0f, 0f, true );
Node("control_panel");
SFXAmbient("211683__sounduser13__control-room", 0.5f, 0f, 0f, 0f, 0, 22000, 1, 0f, controls_on);
SFXAmbient("270594__sounduser02__spaceship-rumble-bg2", 0.20f, 0f, 0f, 0f, 0f, 22000f, 0f, 0f, true );
SFXAmbient("339514__sounduser09__remix-hot-tub-loop", 0.05f, 0f, 1f, -20f, 0, 22000, 1, 0f, hot_tub_on );
SFXAmbient("448674__sounduser10__la-hot-tub-from-beginning-to-end-binaural_short", 0.1f, 0f, 1f, -20f, 0, 22000, 1, 0f, portal_cleaning );
SFXAmbient("212029__sounduser11__dreamy-ambience-01-diferencias-quercus-130525-08_loop", 0.05f, 0f, 1f, -20, 0, 22000, 1, 0f, portal_active);
SFXAmbient("524571__sounduser12__jacuzzi", 0.05f, 0f, 1f, -20f, 0, 22000, 1, 0f, portal_active);	
SFX("240787__sounduser15__metal-clank", 1f, 0f, 0f, 0f, 0, 22000, 0f, 0f, true );
SFXAct("open", "swish-4", LTransition.Travel(0f, 0.1f, LEaseType.Linear), 1f, 0f, 0f, 0f, 0, 22000, 0f, 0f, true );
Room("control_panel", () => {
// Unlike the cupboard and chairs sub-rooms, which call SFXModifyAmbients, this sub-room calls
// SFXPrecedingAmbients before its own ambients.
SFXPrecedingAmbients( 0.35f, 22000 );
SFXAmbient("211683__sounduser13__control-room", 1f, 0f, 0f, 0f, 0, 22000, 0.3f, 0f, controls_on);
SFXAmbient("270594__sounduser02__spaceship-rumble-bg2", 0.30f, 0f, 0f, 0f, 0f, 22000f, 0f, 0f, true );
SFXAct("close", "swish-5", LTransition.Travel(0f, 0.1f, LEaseType.Linear), 1f, 0f, 0f, 0f, 0, 22000, 0f, 0f, true);
SFXReverb("stone_room" );
// The sounds for the flip act's two events are declared in the control_panel room, where that act
// runs.
SFXEvent( "tutorial_start_cleaning", "455856__sounduser16__spaceship1", LTransition.Basic( 0.5f ), 0.2f, 0f, 0f, 0f, 0, 22000, 0f, 0f, true );
SFXEvent( "tutorial_activate_portal", "confirm_blip", LTransition.Basic( 0.5f ), 0.7f, 0f, 0f, 0f, 0, 22000, 0f, 1f, true );
Node("origin");
SFX("tap_glass",1, 0, 0, 0, 0, 22000, 0, 0, true);
Node("switch");
SFX("sounduser18-click2_short4", 1, 0, 0, 0, 0, 22000, 0, 0, true);
// The flip sound depends on switch_on as read at the top of this room block: click2 while it is
// false, click1 while it is true.
SFXAct("flip", "sounduser18-click2", LTransition.Basic(0.5f), 1, 0, 0, 0, 0, 22000, 0, 0, !switch_on );
SFXAct("flip", "sounduser18-click1", LTransition.Basic(0.5f), 1, 0, 0, 0, 0, 22000, 0, 0, switch_on );
Node("slot");
SFX("slot_short3", 1, 0, 0, 0, 0, 22000, 0, 0, true);
SFXAct( "insert_key", "slot", null, 1, 0, 0, 0, 0, 22000, 0, 0, true);
});
Node("door");
SFXAmbient("339514__sounduser09__remix-hot-tub-loop", 0.05f, 0f, 1f, 135f, 0, 22000, 1, 0f, hot_tub_on );
SFXAmbient("448674__sounduser10__la-hot-tub-from-beginning-to-end-binaural_short", 0.1f, 0f, 1f, 135f, 0, 22000, 1, 0f, portal_cleaning );
SFXAmbient("212029__sounduser11__dreamy-ambience-01-diferencias-quercus-130525-08_loop", 0.05f, 0f, 1f, 135, 0, 22000, 1, 0f, portal_active);
SFXAmbient("524571__sounduser12__jacuzzi", 0.05f, 0f, 1f, 135f, 0, 22000, 1, 0f, portal_active );	
SFXAmbient("211683__sounduser13__control-room", 0.1f, 0f, 1f, 260.000f, 0, 22000, 1, 0f, controls_on);
SFX( "556699__sounduser07__elevator_open", 0.8f, 0f, 0f, 0f, 0, 22000, 0f, 0f, true );
SFXAct("open", "556699__sounduser07__elevator_close", LTransition.Travel(0.28f, 0.38f, LEaseType.Linear, 2), 1f, 0f, 0f, 0f, 0, 22000, 1.0f, 0f, true);
});
Node("tutorial_key");
SFX("glass_006", 1, 0, 0, 0, 0, 22000, 0, 0, true);
Room("cabin", () => {
SFXAmbient("woods", 0.5f, 0f, 0f, 0f, 0, 1000, 0f, 0f, true );
SFXAmbient("torch_loop", 0.6f, 0f, 0f, 0f, 0, 22000, 0f, 0f, true );
SFXMusic("temple_of_time", 1, 0, 0, 0, 0, 22000, 0, 2, true);
Node("origin");
Node("cupboard");
SFX("wood_creak", 1, 0, 0, 0, 0, 22000, 0, 0, true);
SFXAct("unlock","metal-small1", null, 1, 0, 0, 0, 0, 22000, 0, 0, true);
SFXAct( "open","door_open", LTransition.Travel( 0f, 0.2f, LEaseType.Linear ), 1f, 0f, 0f, 0f, 0, 22000, 0f, 0f, true );
Room("cupboard", () => {
SFXModifyAmbients( 0.35f, 22000 );
SFXAct( "close","door_close", LTransition.Travel( 0f, 0.15f, LEaseType.Linear ), 1f, 0f, 0f, 0f, 0, 22000, 0f, 0f, true );
Node("origin");
SFX("tap_glass", 1, 0, 0, 0, 0, 22000, 0, 0, true );
});
Node("button");
SFX("clock_tick2",1, 0, 0, 0, 0, 22000, 0, 0, true);
SFXAct("press", "clock_tick", null, 1, 0, 0, 0, 0, 22000, 0, 0, true);
Node("door");
SFX( "creaky_door_open", 1, 0, 0, 0, 0, 22000, 0, 0, true);
SFXAct( "open", "creaky_door_close", LTransition.Travel( 0f, 0.5f ), 1f, 0f, 0f, 0f, 0, 22000, 0f, 0f, true );
Node("ladder");
SFX("metal_ladder", 1, 0, 0, 0, 0, 22000, 0, 0, true);
SFXAct("climb", "climb_metal_ladder_then_door", LTransition.Travel(7.3f, 8.3f, LEaseType.Linear, 2), 1.0f, 0, 0, 0, 0, 22000, 0, 0, true);
});
Room("torchlit_room", () => {
SFXAmbient("torch_loop", 0.8f, 0f, 0f, 0f, 0, 22000, 0f, 0f, true );
SFXMusic("temple_of_time", 1, 0, 0, 0, 0, 22000, 0, 2, true);
Node("door");
SFX("sliding_glass_door_click", 1, 0, 0, 0, 0, 22000, 0, 0, true);
SFXAct("open","sliding_glass_door_open_close", LTransition.Travel(0f, 2.5f, LEaseType.Linear, 2), 1, 0, 0, 0, 0, 22000, 0f, 0f, true);
Node("ladder");
SFX( "trapdoor", 1, 0, 0, 0, 0, 22000, 0, 0, true);
SFXAct("climb", "door_then_climb_metal_ladder", LTransition.Travel(0.73f, 2.27f, LEaseType.Linear, 2), 1.0f, 0, 0, 0, 0, 22000, 0, 0, true);
});
Room("mysterious_room", () => {
SFXAmbient("352892__sounduser17__glowing-hieroglyphics", 1f, 0f, 0f, 0f, 0, 22000f, 0f, 0f, true );
Node("door");
SFX("sliding_glass_door_click", 1, 0, 0, 0, 0, 22000, 0, 0, true);
SFXAct("open","sliding_glass_door_open_close", LTransition.Travel(0f, 2.5f, LEaseType.Linear, 2), 1, 0, 0, 0, 0, 22000, 0f, 0f, true);
});
Room("woods", () => {
// CameFromRoom chooses among three music entries that differ only in one numeric argument. One is
// for arriving from tutorial_in_portal, which Update forwards here, one from mysterious_room, and
// one from anywhere else.
var from_portal = world.player.CameFromRoom( world.FindRoom( "tutorial_in_portal" ) );
var from_mysterious = world.player.CameFromRoom( world.FindRoom( "mysterious_room" ) );
SFXAmbient("woods", 1f, 0f, 0f, 0f, 0, 22000f, 0f, 0f, true );
SFXMusic("links_awakening_sword_search", 0.8f, 0f, 0f, 0f, 0, 22000, 0f, 1, !from_portal && !from_mysterious );
SFXMusic("links_awakening_sword_search", 0.8f, 0f, 0f, 0f, 0, 22000, 0f, 8f, from_portal );
SFXMusic("links_awakening_sword_search", 0.8f, 0f, 0f, 0f, 0, 22000, 0f, 3f, from_mysterious );
Node("origin");
Node("door");
SFX("creaky_door_open", 1, 0, 0, 0, 0, 22000, 0, 0, true);
SFXAct("open", "creaky_door_close", LTransition.Travel(0f, 0.5f), 1, 0, 0, 0, 0, 22000, 0, 0, true);
SFXAct("unlock", "metal-small1", null, 1, 0, 0, 0, 0, 22000, 0, 0, true);
SFXAct("locked", "clock_tick", null, 1, 0, 0, 0, 0, 22000, 0, 0, true);
SFXAct("wrong_key", "clock_tick2", null, 1, 0, 0, 0, 0, 22000, 0, 0, true);
});
Node("jar");
SFX("bottle", 1, 0, 0, 0, 0, 22000, 0, 0, true);
Node("coin");
SFX("coin", 1, 0, 0, 0, 0, 22000, 0, 0, true);
Node("useless_key");
SFX("metal-ringing", 1, 0, 0, 0, 0, 22000, 0, 0, true);
Node("cabin_key");
SFX("metal-ringing", 1, 0, 0, 0, 0, 22000, 0, 0, true);
Node("pear");
SFX("stick", 1, 0, 0, 0, 0, 22000, 0, 0, true);
TaggedNodes("edible", () => {
SFXAct("consume", "chomp", null, 1, 0, 0, 0, 0, 22000, 0, 0, true );
});
Nodes("apple", () => {
SFX("wood_block", 1, 0, 0, 0, 0, 22000, 0, 0, true);
});

}


/// <summary>
/// Each of the three blocks forwards the player out of a pass-through room, waiting while
/// IsAudioTransitioning reports true. Every block runs EnterRoom or ExitSubRoom, then UpdateWorld,
/// then AudioTransition, in that order.
/// </summary>
public override void Update() {
Room("blank_room", () => {
if( world.player.IsInRoom( room ) && !world.IsAudioTransitioning() ) {
Node("origin");
// next_room was written by the start act. Only a room that passes if(next) moves the player;
// otherwise the player stays in blank_room.
LRoom next = world.FindRoom(node.GetTagStr( "next_room" ) );
if(next) {
world.player.EnterRoom( next );
world.UpdateWorld();
world.AudioTransition( LTransition.Travel(2f,3.5f,LEaseType.EaseIn,2) );
}
}
});
Room("tutorial_in_portal", () => {
if( world.player.IsInRoom( room ) && !world.IsAudioTransitioning() ) {
Node("origin");
// There is no other condition: reaching this room through the portal's open act sends the player
// straight on to woods, and Audio's woods block detects this with CameFromRoom.
world.player.EnterRoom( world.FindRoom("woods") );
world.UpdateWorld();
world.AudioTransition( LTransition.Travel( 4.44f, 4.44f ) );
}
});
Room("tutorial", () => {
Room("chairs", () => {
if( world.player.IsInRoom( room ) && !world.IsAudioTransitioning() ) {
Node("origin");
// Ends the round trip started by the sleep act, leaving the sub-room with ExitSubRoom rather than
// EnterRoom.
world.player.ExitSubRoom();
world.UpdateWorld();
world.AudioTransition(LTransition.Travel(1.5f,5f,LEaseType.EaseIn,2));
}
});
});
}


}
