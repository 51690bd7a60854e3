//What a ScrollerCell of the crew editor holds.
public enum ScrollerCellType { Cat, Skin }
