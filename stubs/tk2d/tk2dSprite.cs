// Stand-in for the 2D Toolkit UI kit: a plain sprite.
public class tk2dSprite : tk2dBaseSprite
{
}
