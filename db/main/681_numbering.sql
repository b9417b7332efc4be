-- The party-number masks that NomastDB.setPartyNoAsPerNoMask uses by their ids (newPartyNo, newPartyNoByMannual):
-- #NOMASK2 prefix, number and suffix side by side (as #NOMASK1 in 110_nomast.sql); #NOMASK4, for the
-- district-and-taluk series (NoGenCode DT), district code, taluk code and the number.
INSERT INTO NoMask (NoMaskId, Name, NoGenCode, NoWidth, R, T) VALUES ('#NOMASK2', 'Party number', 'LS', 0, 0, 0)
GO
INSERT INTO NoMaskDet (NoMaskDetId, NoMaskId, NoElementType, NoElementOrd, ElementWidth, PrefixChar, R, T)
VALUES ('#NOMASK2_1', '#NOMASK2', 4, 1, 0, '', 0, 0)
GO
INSERT INTO NoMaskDet (NoMaskDetId, NoMaskId, NoElementType, NoElementOrd, ElementWidth, PrefixChar, R, T)
VALUES ('#NOMASK2_2', '#NOMASK2', 5, 2, 0, '', 0, 0)
GO
INSERT INTO NoMaskDet (NoMaskDetId, NoMaskId, NoElementType, NoElementOrd, ElementWidth, PrefixChar, R, T)
VALUES ('#NOMASK2_3', '#NOMASK2', 6, 3, 0, '', 0, 0)
GO
INSERT INTO NoMask (NoMaskId, Name, NoGenCode, NoWidth, R, T) VALUES ('#NOMASK4', 'Party number by district and taluk', 'DT', 0, 0, 0)
GO
INSERT INTO NoMaskDet (NoMaskDetId, NoMaskId, NoElementType, NoElementOrd, ElementWidth, PrefixChar, R, T)
VALUES ('#NOMASK4_1', '#NOMASK4', 7, 1, 0, '', 0, 0)
GO
INSERT INTO NoMaskDet (NoMaskDetId, NoMaskId, NoElementType, NoElementOrd, ElementWidth, PrefixChar, R, T)
VALUES ('#NOMASK4_2', '#NOMASK4', 8, 2, 0, '', 0, 0)
GO
INSERT INTO NoMaskDet (NoMaskDetId, NoMaskId, NoElementType, NoElementOrd, ElementWidth, PrefixChar, R, T)
VALUES ('#NOMASK4_3', '#NOMASK4', 5, 3, 0, '', 0, 0)
GO
