Placeholder for the round battery indicator resource (tshres.262.dll.y).
