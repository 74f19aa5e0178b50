// Stand-in for 2D Toolkit's tk2dSlicedSprite: a sprite whose slicing has nothing to draw here.
public class tk2dSlicedSprite : tk2dBaseSprite
{
}
