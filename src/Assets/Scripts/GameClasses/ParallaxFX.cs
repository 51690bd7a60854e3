// Speed factor of the scrolling scenery; the zone's reveal animation drives it from the boat's speed back to 1.
public class ParallaxFX {
    public static float globalSpeed = 1.0f;
}
