Placeholder for the horizontal battery indicator resource (tshres.262.dll.h).
