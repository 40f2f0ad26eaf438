Placeholder for the vertical battery indicator resource (tshres.262.dll.s).
