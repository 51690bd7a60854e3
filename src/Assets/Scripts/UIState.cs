// The screen the game is on. BaseMenu, Idle and Zone are read where UIController sets Main: the same state.
public enum UIState {
    Main = 0,
    BaseMenu = Main,
    Idle = Main,
    Zone = Main,
    PreGame,
    Menu,
    MenuFullScreen,
    PopUp,
    Playing,
    Animation,
    AnimationStatic,
    Fade,
    Editing,
    EditingBoat,
    IntroFX,
    Free,
    Map
}
