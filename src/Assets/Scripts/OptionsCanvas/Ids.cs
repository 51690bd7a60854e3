// Skins given for the social links and the rating.
public enum Ids {
    INSTAGRAM = 168,
    TWITTER = 169,
    FACEBOOK = 170,
    RATE = 172,
    YOUTUBE = 173
}
