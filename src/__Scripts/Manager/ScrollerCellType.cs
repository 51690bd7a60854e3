public enum ScrollerCellType { Cat, Skin }
