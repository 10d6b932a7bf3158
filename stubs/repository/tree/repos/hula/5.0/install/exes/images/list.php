slide1.png
slide2.png
slide3.png
